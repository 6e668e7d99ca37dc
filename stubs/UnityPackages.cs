// Stand-in for Unity's UI, TextMeshPro, URP and Netcode for GameObjects packages, not those
// packages: only the members the scripts in src/ call. This one process runs as the host, both
// server and client, so a client RPC is a plain call that runs here.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
    }

    public class RectMask2D : Behaviour
    {
    }

    public class Slider : Behaviour
    {
        public float maxValue = 1;
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color;
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public float weight = 1;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : Behaviour
    {
        public Vector3 size;
    }
}

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => true;
        public bool IsClient => true;
    }

    public class NetworkObject : MonoBehaviour
    {
        // With no remote clients, spawning has nothing to replicate.
        public void Spawn()
        {
        }

        // Despawning on the server destroys the object.
        public void Despawn()
        {
            Destroy(gameObject);
        }
    }
}
