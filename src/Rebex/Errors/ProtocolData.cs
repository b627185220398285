/*
 * Holds fixed release data of a protocol component: its id, name, build number, version text,
 * platform and kind, all set once by the constructor and readable but not writable from outside.
 */
namespace Rebex.Errors
{
    /// <summary>
    /// Neither enum has a zero member, so a default value names no protocol.
    /// </summary>
    internal enum ProtocolID
    {
        Http = 1
    }

    internal enum ProtocolKind
    {
        Http = 1
    }

    /// <summary>
    /// Release data of one protocol component.
    /// </summary>
    internal class ProtocolData
    {
        public ProtocolData(ProtocolID id, string name, int build, string version, string platform, ProtocolKind kind)
        {
            Id = id;
            Name = name;
            Build = build;
            Version = version;
            Platform = platform;
            Kind = kind;
        }

        public ProtocolID Id { get; private set; }

        public string Name { get; private set; }

        public int Build { get; private set; }

        public string Version { get; private set; }

        public string Platform { get; private set; }

        public ProtocolKind Kind { get; private set; }
    }
}
