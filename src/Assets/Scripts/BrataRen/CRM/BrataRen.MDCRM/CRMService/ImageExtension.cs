/// <summary>
/// Image file types the CRM image downloader saves.
/// </summary>
public enum ImageExtension
{
    PNG,
    JPG,
    Unknown
}
