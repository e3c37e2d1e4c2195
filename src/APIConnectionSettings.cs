/*
 * Inspector-edited asset, created from the asset menu, that stores server addresses and a
 * local-server flag and exposes the main server address.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "APIConnectionSettings", menuName = "API Connection Settings")]
public class APIConnectionSettings : ScriptableObject
{
	[SerializeField] private string _serverAddress;
	[SerializeField] private string _devServerAddress;
	[SerializeField] private string _localServerAddress;
	[SerializeField] private bool _useLocal;

	public string ServerAddress
	{
		get
		{
			return _serverAddress;
		}
	}
}
