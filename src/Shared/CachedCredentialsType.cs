namespace TownOfImpostors.Shared
{
    /// <summary>
    /// Which PrinterPropertyWriter subclass ServerInitializer.CreateCustomButton builds.
    /// </summary>
    public enum CachedCredentialsType
    {
        Generic,
        Status,
        Primary,
        Input,
        Client,
        Controller,
        InputHandler,
        Manager,
        Option,
        Param,
        Processor,
        Request,
        Response,
        Result,
        Service,
        Session,
    }
}
