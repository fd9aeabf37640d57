namespace DorlaVia.Saving
{
    /// <summary>
    /// Something whose state can be reset to its defaults and saved: a storage or a saved object.
    /// </summary>
    public interface ISavableObject
    {
        void WriteDefaults();

        bool Save();
    }
}
