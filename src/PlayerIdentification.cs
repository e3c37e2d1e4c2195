/*
 * Player identification read live from a PhotonView: id, name and object come from the view and
 * its owner on every access. These new members hide the base ones, so code holding it as
 * Identification sees the base values of -1, an empty name and no object.
 */
using UnityEngine;

public class PlayerIdentification : Identification {

	public PlayerIdentification(PhotonView view, IPlayer player) {
		PhotonView = view;
		Player = player;
	}

	public new int Id { get { return PhotonPlayer.ID; } }

	public new string Name { get { return PhotonPlayer.NickName; } }

	public new GameObject OwnerGameObject { get { return PhotonView.gameObject; } }

	public PhotonView PhotonView { get; private set; }

	public PhotonPlayer PhotonPlayer { get { return PhotonView.owner; } }

	public IPlayer Player { get; private set; }
}
