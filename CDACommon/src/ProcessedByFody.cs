/// <summary>
/// Holds internal string constants naming the Fody and Costura tool versions.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "6.0.0.0";
    internal const string Costura = "4.1.0.0";
}
