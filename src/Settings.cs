/// <summary>
/// Settings holds the main Cnpj, Root, Start date and Automatic flag, with optional extra CNPJs and
/// roots; ReportWriter passes each non-null WriteLine string to its callback.
/// </summary>
internal record Settings(string Cnpj, string Root, DateOnly Start, bool Automatic, string[]? AdditionalCnpjs = null, string[]? AdditionalRoots = null);

internal sealed class ReportWriter(Action<string> report) : TextWriter {
    public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;
    public override void WriteLine(string? value) { if (value is not null) report(value); }
}
