/// <summary>
/// Numbers the services a context can provide, from web services to webpage screenshots.
/// </summary>
public enum ContextService
{
    WebServices = 0,
    MetricsClient = 1,
    ModelingClient = 2,
    Logger = 3,
    ExpressionEngine = 4,
    FileStore = 5,
    WebpageScreenshotService = 6,
}
