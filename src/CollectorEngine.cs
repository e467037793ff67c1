/// <summary>
/// Copies XML files from one or more root folders into per-CNPJ subfolders of a target folder when
/// they were modified on or after a start date and their text contains a wanted CNPJ.
/// </summary>
static class CollectorEngine {
    internal static int Collect(Settings settings, string target) {
        // Runs the main and additional CNPJs through Program.Digits and drops any that come out
        // empty; a null AdditionalCnpjs simply adds none.
        List<string> cnpjs = [.. new[] { settings.Cnpj }.Concat(settings.AdditionalCnpjs ?? []).Select(Program.Digits).Where(cnpj => cnpj != "")];
        var count = 0;
        foreach (var root in new[] { settings.Root }.Concat(settings.AdditionalRoots ?? []))
            foreach (var file in Directory.EnumerateFiles(root, "*.xml", SearchOption.AllDirectories))
                if (DateOnly.FromDateTime(File.GetLastWriteTime(file)) >= settings.Start && cnpjs.Find(File.ReadAllText(file).Contains) is { } cnpj) {
                    // Overwriting means same-named files from different roots leave one copy,
                    // though count still rises for each.
                    File.Copy(file, Path.Combine(Directory.CreateDirectory(Path.Combine(target, cnpj)).FullName, Path.GetFileName(file)), true);
                    count++;
                }
        Console.WriteLine($"{count} XML coletado(s) em {target}");
        return count;
    }

    internal static int TestMultipleCnpjs() {
        var folder = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;
        foreach (var cnpj in new[] { "11222333000181", "22333444000190", "33444555000100" }) File.WriteAllText(Path.Combine(folder, cnpj + ".xml"), cnpj);
        // The default start date passes every file and only two of the three CNPJs are wanted, so
        // exactly 2 copies gives exit code 0.
        return Collect(new("11.222.333/0001-81", folder, default, false, ["22.333.444/0001-90"]), folder + "-XML") == 2 ? 0 : 1;
    }
}
