namespace JaltaTor.Networking {
	public class NetworkServices : Singleton<NetworkServices> {
    /// <summary>
    /// Only this assembly can set the server flag.
    /// </summary>
    public bool isServer { get; internal set; }

    string gameVersion = "1";
    /// <summary>
    /// Passing true to the base presumably configures the singleton.
    /// </summary>
    protected NetworkServices() : base(true) { }

    protected override void SingletonAwake() {
    }

    public void Connect() {
      
    }
  }
}
