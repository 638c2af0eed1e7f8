namespace torneTec.Veos.Components.VeosPlayer
{
    /// <summary>
    /// The port OffSimApplicationComponent provides; it has no members.
    /// </summary>
    public interface IOffSimApplication
    {
    }
}
