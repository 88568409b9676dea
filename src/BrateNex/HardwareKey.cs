namespace BrateNex
{
    /// <summary>
    /// One entry of the key lists; the combo boxes bind Name as DisplayMember and Value as ValueMember.
    /// </summary>
    public class HardwareKey
    {
        public HardwareKey(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
