using System.Diagnostics;

/// <summary>
/// Uninstalls in two processes: the running one signals shutdown, copies its files to a temporary
/// folder and starts that copy with its own process id.
/// </summary>
static class Installation {
    internal static void Uninstall() {
        Program.ShutdownRequested.Set();
        var copy = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory)) File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
        Process.Start(Path.Combine(copy, "ColetorXml.exe"), $"--concluir-remocao {Process.GetCurrentProcess().Id}");
    }

    internal static void CompleteUninstall(int waitingPid) {
        // An ArgumentException means the first process has already exited, so deletion goes ahead.
        try { Process.GetProcessById(waitingPid).WaitForExit(); } catch (ArgumentException) { }
        if (Directory.Exists(Program.InstallDir)) Directory.Delete(Program.InstallDir, true);
        MessageBox.Show("O Coletor XML foi removido.", "Coletor XML");
    }
}
