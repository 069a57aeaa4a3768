// Stand-in for Photon Fusion 2 in Shared mode: this one peer, with the network beyond it stood in
// for. Written from how the scripts in src/ call it; not Fusion's code. The local player is the
// master client and scene authority; an RPC for another peer is logged and kept in SentRpcs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fusion.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fusion
{
    public struct PlayerRef : IEquatable<PlayerRef>
    {
        public int PlayerId { get; }
        public PlayerRef(int playerId) => PlayerId = playerId;
        public bool Equals(PlayerRef other) => PlayerId == other.PlayerId;
        public override bool Equals(object obj) => obj is PlayerRef p && Equals(p);
        public override int GetHashCode() => PlayerId;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a.Equals(b);
        public static bool operator !=(PlayerRef a, PlayerRef b) => !a.Equals(b);
    }

    public struct NetworkId
    {
        public uint Raw;
        public override string ToString() => $"[Id:{Raw}]";
    }

    public struct SceneRef
    {
        public int Index;
        public static SceneRef FromIndex(int index) => new() { Index = index };
    }

    public enum RpcSources { All, StateAuthority, InputAuthority, Proxies }
    public enum RpcTargets { All, StateAuthority, InputAuthority, Proxies }

    public class NetworkedAttribute : Attribute { }
    public class UnitySerializeFieldAttribute : Attribute { }
    public class CapacityAttribute : Attribute { public readonly int Length; public CapacityAttribute(int length) => Length = length; }
    public class OnChangedRenderAttribute : Attribute { public readonly string MethodName; public OnChangedRenderAttribute(string methodName) => MethodName = methodName; }

    public class RpcAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are ignored here, unlike Fusion, where they set which peers may send the
        /// RPC and which peers run it.
        /// </summary>
        public RpcAttribute(RpcSources sources = RpcSources.All, RpcTargets targets = RpcTargets.All) { }
    }

    public interface IPlayerJoined { void PlayerJoined(PlayerRef player); }

    public record SentRpc(NetworkBehaviour Target, string Method, object[] Args, PlayerRef To);

    public class SimulationBehaviour : MonoBehaviour
    {
        [field: NonSerialized] public NetworkRunner Runner { get; internal set; }
        public virtual void FixedUpdateNetwork() { }
    }

    public class NetworkBehaviour : SimulationBehaviour
    {
        [field: NonSerialized] public NetworkObject Object { get; internal set; }
        public bool HasStateAuthority => Object && Object.StateAuthority == Runner.LocalPlayer;
        public virtual void Spawned() { }

        /// <summary>The gate that the weaving step puts first in every [Rpc] method.</summary>
        public bool IsRpcTarget(string method, int targets, object[] args)
        {
            var to = (RpcTargets)targets;
            // Only an All target, or a StateAuthority target on an object this peer holds, runs
            // here. An InputAuthority or Proxies target never runs locally, unlike Fusion, which
            // can run it on this peer when this peer is a target.
            if (to == RpcTargets.All || (to == RpcTargets.StateAuthority && HasStateAuthority)) return true;
            Runner.SentRpcs.Add(new SentRpc(this, method, args, Object.StateAuthority));
            Debug.Log($"RPC {method}({string.Join(", ", args)}) sent to player {Object.StateAuthority.PlayerId}");
            return false;
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        [NonSerialized] public NetworkId Id;
        [NonSerialized] public PlayerRef StateAuthority;
        public static implicit operator NetworkId(NetworkObject obj) => obj.Id;
    }

    /// <summary>Keeps its elements in a buffer through the scripts' IElementReaderWriter for T.</summary>
    public class NetworkLinkedList<T> : IEnumerable<T>
    {
        readonly IElementReaderWriter<T> readerWriter;
        readonly byte[] buffer;
        public int Capacity { get; }
        public int Count { get; private set; }

        public NetworkLinkedList(int capacity, IElementReaderWriter<T> readerWriter)
        {
            Capacity = capacity;
            this.readerWriter = readerWriter;
            buffer = new byte[capacity * readerWriter.GetElementWordCount() * 4];
        }

        public unsafe T this[int index]
        {
            get { fixed (byte* data = buffer) return readerWriter.Read(data, index); }
            private set { fixed (byte* data = buffer) readerWriter.Write(data, index, value); }
        }

        public void Add(T value)
        {
            if (Count == Capacity) throw new InvalidOperationException("NetworkLinkedList is full");
            this[Count++] = value;
        }

        int IndexOf(T value)
        {
            for (int i = 0; i < Count; i++)
                if (EqualityComparer<T>.Default.Equals(this[i], value)) return i;
            return -1;
        }

        public bool Contains(T value) => IndexOf(value) >= 0;

        public bool Remove(T value)
        {
            int i = IndexOf(value);
            if (i < 0) return false;
            for (; i < Count - 1; i++) this[i] = this[i + 1];
            Count--;
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NetworkRunner : MonoBehaviour
    {
        readonly List<PlayerRef> players = new();
        readonly Dictionary<NetworkId, NetworkObject> objects = new();
        readonly List<NetworkBehaviour> attached = new();
        readonly Dictionary<(NetworkBehaviour, PropertyInfo), (object value, string method)> rendered = new();
        uint lastId;

        public readonly List<SentRpc> SentRpcs = new();
        public PlayerRef LocalPlayer { get; private set; }
        public IEnumerable<PlayerRef> ActivePlayers => players;
        /// <summary>
        /// Fixed at 1/60 s, unlike Fusion, where DeltaTime follows the tick rate.
        /// </summary>
        public float DeltaTime => Engine.DeltaTime;
        public bool IsSceneAuthority => players.FirstOrDefault() == LocalPlayer;

        /// <summary>Attaches the scene's network objects, then the local player joins.</summary>
        public void StartGame(PlayerRef localPlayer)
        {
            // Runs at once and takes the player directly, unlike Fusion's StartGame, which takes
            // StartGameArgs and completes asynchronously.
            LocalPlayer = localPlayer;
            AttachScene();
            Join(localPlayer);
        }

        /// <summary>A player joins: every IPlayerJoined in the scene is told.</summary>
        public void Join(PlayerRef player)
        {
            players.Add(player);
            foreach (var listener in FindObjectsOfType<IPlayerJoined>()) Engine.Send(listener, nameof(IPlayerJoined.PlayerJoined), player);
        }

        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null)
        {
            var obj = Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity).GetComponent<NetworkObject>();
            // The inputAuthority argument becomes the object's state authority here, so a
            // character spawned for player 2 is not this peer's to change. In Fusion's Shared mode
            // the spawning peer gets state authority, and the argument sets input authority only.
            foreach (var behaviour in Attach(obj, inputAuthority ?? LocalPlayer)) Engine.Send(behaviour, "Spawned");
            return obj;
        }

        public bool TryFindObject(NetworkId id, out NetworkObject obj) => objects.TryGetValue(id, out obj) && obj;

        /// <summary>
        /// Returns a default value, unlike Fusion, which gives the runner's own physics scene.
        /// </summary>
        public PhysicsScene2D GetPhysicsScene2D() => default;

        public void LoadScene(SceneRef scene)
        {
            SceneManager.LoadScene(scene.Index);
            AttachScene();
        }

        public void UnloadScene(SceneRef scene)
        {
            // The scene argument is ignored, and every root except the runner's object is
            // destroyed at once; Fusion unloads only the given scene.
            foreach (var root in Engine.Roots.Where(r => r != gameObject)) Engine.DestroyNow(root);
        }

        /// <summary>Objects under an inactive parent are assets (prefabs), not part of the scene.</summary>
        void AttachScene()
        {
            foreach (var behaviour in FindObjectsOfType<SimulationBehaviour>()) behaviour.Runner = this;
            var sceneObjects = Engine.Roots.SelectMany(r => Engine.Walk(r, true)).Select(g => g.GetComponent<NetworkObject>())
                .Where(o => o && o.Id.Raw == 0 && (o.transform.parent is null || o.transform.parent.gameObject.activeInHierarchy));
            foreach (var behaviour in sceneObjects.ToArray().SelectMany(o => Attach(o, players.FirstOrDefault(LocalPlayer))).ToArray())
                Engine.Send(behaviour, "Spawned");
        }

        List<NetworkBehaviour> Attach(NetworkObject obj, PlayerRef stateAuthority)
        {
            obj.Id = new NetworkId { Raw = ++lastId };
            obj.StateAuthority = stateAuthority;
            objects[obj.Id] = obj;
            var behaviours = new List<NetworkBehaviour>();
            void Collect(GameObject g)
            {
                behaviours.AddRange(g.GetComponents<NetworkBehaviour>());
                for (int i = 0; i < g.transform.childCount; i++)
                    if (!g.transform.GetChild(i).GetComponent<NetworkObject>()) Collect(g.transform.GetChild(i).gameObject);
            }
            Collect(obj.gameObject);
            foreach (var behaviour in behaviours)
            {
                behaviour.Object = obj;
                behaviour.Runner = this;
                foreach (var property in behaviour.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                             .Where(p => p.IsDefined(typeof(NetworkedAttribute))))
                {
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(NetworkLinkedList<>))
                    {
                        var element = property.PropertyType.GetGenericArguments()[0];
                        var readerWriter = typeof(IElementReaderWriter<>).MakeGenericType(element);
                        var implementation = behaviour.GetType().Assembly.GetTypes().First(t => !t.IsInterface && readerWriter.IsAssignableFrom(t));
                        property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                            .SetValue(behaviour, Activator.CreateInstance(property.PropertyType,
                                property.GetCustomAttribute<CapacityAttribute>().Length, Activator.CreateInstance(implementation)));
                    }
                    if (property.GetCustomAttribute<OnChangedRenderAttribute>() is { } onChanged)
                        rendered[(behaviour, property)] = (Snapshot(property.GetValue(behaviour)), onChanged.MethodName);
                }
            }
            attached.AddRange(behaviours);
            return behaviours;
        }

        static object Snapshot(object value) => value is IEnumerable list ? string.Join(",", list.Cast<object>()) : value;

        void FixedUpdate()
        {
            attached.RemoveAll(b => !b);
            foreach (var behaviour in attached.ToArray())
                if (behaviour.isActiveAndEnabled) Engine.Send(behaviour, nameof(SimulationBehaviour.FixedUpdateNetwork));
        }

        /// <summary>After the frame's updates: each OnChangedRender whose property changed.</summary>
        void LateUpdate()
        {
            foreach (var ((behaviour, property), (value, method)) in rendered.ToArray())
            {
                if (!behaviour) rendered.Remove((behaviour, property));
                if (!behaviour || !behaviour.started) continue;
                var now = Snapshot(property.GetValue(behaviour));
                if (Equals(now, value)) continue;
                rendered[(behaviour, property)] = (now, method);
                Engine.Send(behaviour, method);
            }
        }
    }
}

namespace Fusion.Internal
{
    public unsafe interface IElementReaderWriter<T>
    {
        T Read(byte* data, int index);
        void Write(byte* data, int index, T val);
        int GetElementWordCount();
        int GetElementHashCode(T val);
    }

    /// <summary>Marks generated code; present so that src/Fusion/CodeGen/NetworkIdReaderWriter.cs compiles.</summary>
    public class WeaverGeneratedAttribute : Attribute { }
}

namespace Fusion.Sockets
{
    /// <summary>Marks code kept in builds; present so that src/Fusion/CodeGen/NetworkIdReaderWriter.cs compiles.</summary>
    public class PreserveInPluginAttribute : Attribute { }
}
