/*
 * Holds an id, a name and an owning GameObject, all read-only from outside. The parameterless
 * constructor gives id -1, an empty name and no object.
 */
using UnityEngine;

public class Identification {
	public Identification() {
		Id = -1;
		Name = string.Empty;
	}

	public Identification(int uniqueId, string name, GameObject gameObject) {
		Id = uniqueId;
		Name = name;
		OwnerGameObject = gameObject;
	}

	public int Id { get; private set; }

	public string Name { get; private set; }

	public GameObject OwnerGameObject { get; private set; }

	/// <summary>
	/// Prints the id and name but not the object.
	/// </summary>
	public override string ToString() {
		return string.Format("[Identification: UniqueId={0}, Name={1}]", Id, Name);
	}
}
