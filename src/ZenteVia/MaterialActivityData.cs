/*
 * Holds one material's activity figures. ActivityReport reads them to fill its rows, showing
 * scores with a percent sign and treating a positive LastTestAttemptDate as Unix seconds.
 */
namespace ZenteVia;

internal class MaterialActivityData
{
    public string Subject { get; set; }

    public string Topic { get; set; }

    public string MaterialCode { get; set; }

    public string MaterialType { get; set; }

    public int ViewTimeSpent { get; set; }

    public int ViewCount { get; set; }

    public int CompletionLevel { get; set; }

    public int PageViewCount { get; set; }

    public int WatchTime { get; set; }

    public int FirstTestScore { get; set; }

    public int FirstTestTime { get; set; }

    public int BestTestScore { get; set; }

    public int BestTestTime { get; set; }

    public int TestAttemptCount { get; set; }

    public int LastTestAttemptDate { get; set; }

    /// <summary>
    /// Defaults to empty, so the report falls back to MaterialType.
    /// </summary>
    public string FileType { get; set; } = "";
}
