namespace JaldeMex.Cet.LookAndFeel
{
    /// <summary>
    /// The brand identity of a tool: its name and version, under which its registry keys lie.
    /// </summary>
    public interface IToolIdentity
    {
        /// <summary>
        /// The tool's name.
        /// </summary>
        string ProgramName { get; }

        /// <summary>
        /// The tool's version.
        /// </summary>
        string ProgramVersion { get; }
    }
}
