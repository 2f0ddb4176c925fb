/*
 * Player exposing a read-only name backed by a private field.
 */
namespace JaltaTor.Networking {
	public class Player {
    string _playerName = "";

    public string Name { get { return _playerName; } }
  }
}
