namespace PrinoNo.EnumLib.Model.Interfaces {
    /// <summary>
    /// Marks a class whose int fields carry enum attributes, so their values are shown by name.
    /// </summary>
    public interface IWithEnumAttributes {
    }
}
