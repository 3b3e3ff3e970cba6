namespace PowerSuite.ApplicationBase.Interface.Services
{
    /// <summary>
    /// Shows messages to the user over the shell.
    /// </summary>
    public interface IMessageBoxService
    {
    }

    /// <summary>
    /// Gives the modules access to the shell's user interface.
    /// </summary>
    public interface IShellUIService
    {
    }
}
