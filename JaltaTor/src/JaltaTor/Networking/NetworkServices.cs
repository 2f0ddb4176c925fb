/*
 * Singleton service with a server flag that only this assembly can set, and a Spawn helper that
 * instantiates a prefab at the given position and rotation.
 */
namespace JaltaTor.Networking {
	public class NetworkServices : Singleton<NetworkServices> {
    public bool isServer { get; internal set; }

    string gameVersion = "1";
    protected NetworkServices() : base(true) { }

    protected override void SingletonAwake() {
    }

    public void Connect() {
      
    }
    public UnityEngine.GameObject Spawn(UnityEngine.GameObject prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation) {
      return Instantiate(prefab, position, rotation);
    }
  }
}
