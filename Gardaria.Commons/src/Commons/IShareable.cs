namespace Gardaria.Commons
{
    /// <summary>
    /// Marks an object that can be shared to a social network.
    /// </summary>
    public interface IShareable
    {
    }
}
