namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// A menu link that keeps the resource key of its caption, so the caption can be translated
    /// again when the language changes.
    /// </summary>
    public class Link : FirstFloor.ModernUI.Presentation.Link
    {
        public string ResourceCode { get; set; }
    }
}
