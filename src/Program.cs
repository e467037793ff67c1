/// <summary>
/// Dispatches command-line modes for a multi-CNPJ test, uninstall and completing a removal;
/// otherwise creates the data folder and runs one window per Windows user, guarded by a per-user
/// named mutex that is released when the window closes. It also exposes shared paths, a per-user
/// named shutdown event and a digit filter.
/// </summary>
static class Program {
    internal static readonly string AppDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalveTia", "ColetorXml");
    internal static readonly string InstallDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "ZalveTia", "ColetorXml");
    internal static readonly EventWaitHandle ShutdownRequested = new(false, EventResetMode.AutoReset, $@"Local\ZalveTia-ColetorXml-Sair-{Environment.UserName}");
    internal static string MutexName => $@"Local\ZalveTia-ColetorXml-{Environment.UserName}";
    internal static string SettingsPath => Path.Combine(AppDir, "aplicativo.json");

    [STAThread]
    static void Main(string[] args) {
        // This mode runs before ApplicationConfiguration.Initialize and ends the process with the
        // test's result as exit code.
        if (args is ["--testar-multi-cnpj"]) { Environment.Exit(CollectorEngine.TestMultipleCnpjs()); return; }
        ApplicationConfiguration.Initialize();
        if (args is ["--desinstalar"]) { Installation.Uninstall(); return; }
        if (args is ["--concluir-remocao", var scheduledPid] && int.TryParse(scheduledPid, out var waitingPid)) { Installation.CompleteUninstall(waitingPid); return; }
        Directory.CreateDirectory(AppDir);
        using var mutex = new Mutex(false, MutexName);
        bool owned;
        // With --aguardar it waits up to 10 seconds for a previous instance to release the mutex;
        // otherwise it gives up immediately.
        try { owned = mutex.WaitOne(args.Contains("--aguardar") ? 10000 : 0); }
        catch (AbandonedMutexException) { owned = true; }
        if (!owned) { MessageBox.Show("O Coletor já está aberto. Procure o ícone ao lado do relógio do Windows.", "Coletor XML"); return; }
        try {
            Application.Run(new CollectorWindow(args.Contains("--iniciar")));
        } catch (Exception ex) {
            MessageBox.Show($"Não foi possível abrir o Coletor: {ex.Message}", "Coletor XML");
        } finally { mutex.ReleaseMutex(); }
    }

    /// <summary>
    /// Keeps only ASCII digits, e.g. "12.345/0001-99" becomes "12345000199".
    /// </summary>
    internal static string Digits(string value) => new(value.Where(c => c is >= '0' and <= '9').ToArray());
}
