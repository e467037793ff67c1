using System.Text.Json;

/// <summary>
/// Window that edits the collection settings, runs the collector and shows console output in its
/// log box. Saved settings fill the controls at construction, and each collection rebuilds them
/// from the controls, saves them as JSON, then collects into the XML folder under Program.AppDir. A
/// background wait on Program.ShutdownRequested closes the window.
/// </summary>
sealed class CollectorWindow : Form {
    static readonly JsonSerializerOptions JsonOptions = new() { Converters = { new DateConverter() } };
    readonly TextBox cnpj = new(), root = new(), log = new() { Multiline = true, Dock = DockStyle.Fill };
    readonly DateTimePicker start = new();
    readonly CheckBox automatic = new() { Text = "Automático" };
    readonly NotifyIcon trayIcon = new() { Icon = SystemIcons.Application, Text = "Coletor XML", Visible = true };
    Settings? settings;

    internal CollectorWindow(bool collectNow) {
        Text = "Coletor XML";
        var collect = new Button { Text = "Coletar" };
        collect.Click += (_, _) => Collect();
        Controls.AddRange([log, new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Controls = { new Label { Text = "CNPJ" }, cnpj, new Label { Text = "Pasta" }, root, start, automatic, collect } }]);
        // Sends all Console output, including CollectorEngine's count line, to the log box.
        Console.SetOut(new ReportWriter(line => log.AppendText(line + "\r\n")));
        if (File.Exists(Program.SettingsPath)) {
            settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(Program.SettingsPath), JsonOptions)!;
            (cnpj.Text, root.Text, start.Value, automatic.Checked) = (settings.Cnpj, settings.Root, settings.Start.ToDateTime(default), settings.Automatic);
        }
        // Collecting after Shown rather than in the constructor lets its output appear in a
        // visible window.
        Shown += (_, _) => { if (collectNow || settings?.Automatic == true) Collect(); };
        trayIcon.Click += (_, _) => Activate();
        FormClosed += (_, _) => trayIcon.Dispose();
        // The wait blocks a pool thread, so Close is marshalled to the UI thread through
        // BeginInvoke.
        Task.Run(() => { Program.ShutdownRequested.WaitOne(); BeginInvoke(Close); });
    }

    void Collect() {
        // Additional CNPJs and roots have no controls, so they carry over from the loaded settings
        // or stay null.
        settings = new(cnpj.Text, root.Text, DateOnly.FromDateTime(start.Value), automatic.Checked, settings?.AdditionalCnpjs, settings?.AdditionalRoots);
        File.WriteAllText(Program.SettingsPath, JsonSerializer.Serialize(settings, JsonOptions));
        CollectorEngine.Collect(settings, Path.Combine(Program.AppDir, "XML"));
    }

    sealed class DateConverter : System.Text.Json.Serialization.JsonConverter<DateOnly> {
        public override DateOnly Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => DateOnly.ParseExact(reader.GetString()!, "yyyy-MM-dd");
        public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString("yyyy-MM-dd"));
    }
}
