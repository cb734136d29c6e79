// Stand-in for Netcode for GameObjects (Unity.Netcode, .Components, .Transports.UTP), Unity
// Transport's relay data and Unity.Collections' fixed strings. Netcode is local: variables and
// lists hold their values and a [ServerRpc] runs where it is called. Only the scene crosses
// processes: a host records the scene it loads for its relay allocation, and a started client
// of that allocation loads it too.
using System.Collections;
using System.Text;
using Unity.Collections;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkBehaviour : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class NetworkVariable<T>
    {
        /// <summary>
        /// A plain field with no OnValueChanged event, unlike Netcode's Value property.
        /// </summary>
        public T Value;
        public NetworkVariable(T value = default) { Value = value; }
    }

    public class NetworkList<T> : IEnumerable<T> where T : IEquatable<T>
    {
        private readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public void Add(T item) => items.Add(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class NetworkClient { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }
        public Dictionary<ulong, NetworkClient> ConnectedClients { get; } = new Dictionary<ulong, NetworkClient>();
        public NetworkSceneManager SceneManager { get; private set; }
        private string sceneLoaded;

        private void Awake()
        {
            Singleton = this;
            SceneManager = new NetworkSceneManager(this);
            DontDestroyOnLoad(gameObject);
        }

        public bool StartHost()
        {
            if (IsClient) { return false; }
            IsHost = IsClient = true;
            // Only the host's own client 0 is ever added, and a guest's StartClient adds nothing.
            // In Netcode, by contrast, the server's ConnectedClients lists each connected client.
            ConnectedClients[0] = new NetworkClient();
            return true;
        }

        public bool StartClient()
        {
            if (IsClient) { return false; }
            IsClient = true;
            return true;
        }

        internal Guid Allocation => GetComponent<UnityTransport>().relayData.allocationId;

        private void Update()
        {
            if (!IsClient || IsHost) { return; }
            string scene = RelayService.SceneOf(Allocation);
            if (scene != null && scene != sceneLoaded)
            {
                sceneLoaded = scene;
                UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            }
        }
    }

    public class NetworkSceneManager
    {
        private readonly NetworkManager manager;
        internal NetworkSceneManager(NetworkManager manager) { this.manager = manager; }

        public void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // A call from a non-host returns without loading. This stub returns nothing, while
            // Netcode's LoadScene returns a SceneEventProgressStatus.
            if (!manager.IsHost) { return; }
            RelayService.RecordScene(manager.Allocation, sceneName);
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, mode);
        }
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public interface IReaderWriter { }

    /// <summary>Writes values into a byte buffer.</summary>
    public sealed class BufferWriter : IReaderWriter
    {
        internal readonly MemoryStream stream = new MemoryStream();
        public byte[] ToArray() => stream.ToArray();
    }

    /// <summary>Reads values back from a byte buffer, in the order they were written.</summary>
    public sealed class BufferReader : IReaderWriter
    {
        internal readonly MemoryStream stream;
        public BufferReader(byte[] data) { stream = new MemoryStream(data); }
    }

    public sealed class BufferSerializer<T> where T : IReaderWriter
    {
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public BufferSerializer(T readerWriter)
        {
            if (readerWriter is BufferReader r) { reader = new BinaryReader(r.stream); }
            else { writer = new BinaryWriter((readerWriter as BufferWriter).stream); }
        }

        public void SerializeValue(ref int value)
        {
            if (reader != null) { value = reader.ReadInt32(); }
            else { writer.Write(value); }
        }

        public void SerializeValue<E>(ref E value) where E : struct, Enum
        {
            int number = Convert.ToInt32(value);
            SerializeValue(ref number);
            value = (E)Enum.ToObject(typeof(E), number);
        }

        public void SerializeValue(ref FixedString128Bytes value) => value = new FixedString128Bytes(SerializeText(value.ToString()));

        public void SerializeValue(ref FixedString512Bytes value) => value = new FixedString512Bytes(SerializeText(value.ToString()));

        private string SerializeText(string text)
        {
            if (reader != null) { return reader.ReadString(); }
            writer.Write(text);
            return text;
        }
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>Only so that the scripts' using line resolves.</summary>
    public class NetworkTransform : NetworkBehaviour { }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        internal RelayServerData relayData;
        public void SetRelayServerData(RelayServerData serverData) => relayData = serverData;
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        internal Guid allocationId;
        public RelayServerData(Services.Relay.Models.Allocation allocation, string connectionType) { allocationId = allocation.AllocationId; }
        public RelayServerData(Services.Relay.Models.JoinAllocation allocation, string connectionType) { allocationId = allocation.AllocationId; }
    }
}

namespace Unity.Collections
{
    /// <summary>Text of at most 125 UTF-8 bytes.</summary>
    public struct FixedString128Bytes
    {
        private readonly string text;
        public FixedString128Bytes(string text) { this.text = FixedString.Checked(text, 125); }
        public override string ToString() => text ?? "";
    }

    /// <summary>Text of at most 509 UTF-8 bytes.</summary>
    public struct FixedString512Bytes
    {
        private readonly string text;
        public FixedString512Bytes(string text) { this.text = FixedString.Checked(text, 509); }
        public override string ToString() => text ?? "";
    }

    internal static class FixedString
    {
        internal static string Checked(string text, int capacity) =>
            Encoding.UTF8.GetByteCount(text) <= capacity ? text : throw new ArgumentException($"more than {capacity} UTF-8 bytes");
    }
}
