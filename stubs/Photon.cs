// Stand-in for the network (Photon PUN), which can't be had here: a room with this client alone,
// where each RPC is printed with its arguments and runs here at once.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { All }

    public static class PhotonNetwork
    {
        private static int lastViewId = 1000;
        public static bool InRoom { get; set; }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject instance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), null);
            instance.transform.position = position;
            instance.GetComponent<PhotonView>().ViewID = ++lastViewId;
            return instance;
        }
    }

    public sealed class PhotonView : Behaviour
    {
        public int ViewID;

        public static PhotonView Find(int viewId) => Engine.All<PhotonView>().FirstOrDefault(v => v.ViewID == viewId);

        // Calls the method of that name on the components of this view's object.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            Console.WriteLine($"[RPC] {methodName}({string.Join(", ", parameters)})");
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                try
                {
                    b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, parameters);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}
