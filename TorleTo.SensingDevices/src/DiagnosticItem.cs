namespace TorleTo.SensingDevices
{
    /// <summary>A named item of a diagnostic: one of its enumeration values or one of its groups.</summary>
    public sealed class DiagnosticItem
    {
        internal DiagnosticItem(int id, string name, string description)
        {
            ID = id;
            Name = name;
            Description = description;
        }

        public int ID { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public override string ToString() => Name;
    }
}
