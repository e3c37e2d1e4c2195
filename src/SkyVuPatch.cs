/*
 * Describes one patch file: its download location, local path, size, CRC hash and version. FromURL
 * builds it from a PatchEntity, while toData and FromData write it to one string and read it back,
 * with the fields in a fixed order and split by a three-character separator. OutOfDate compares
 * versions, and HashInvalid checks downloaded bytes.
 */
using System;
using UnityEngine;

public class SkyVuPatch
{
	public const int RELEASE_VERSION_DIVISOR = 100;

	public string Name { get; private set; }

	public string LocalPath { get; private set; }

	public string DownloadURL { get; private set; }

	public int FileSize  { get; private set; }

	public uint Hash { get; private set; }

	public int Version { get; private set; }

	public bool NeedsDownload { get; set; }

	public bool LoadedSuccessfully { get; set; }

	public static SkyVuPatch FromURL(PatchEntity patch, string localDirectory)
	{
		SkyVuPatch ret = new SkyVuPatch ();

		ret.DownloadURL = patch.PatchLocation;
		// For ".../pack_7.bundle?v=2" these steps give "pack_7.bundle", then the extension
		// ".bundle" and the base "pack_7", so Name becomes "pack" and LocalPath becomes
		// localDirectory + "pack_7.bundle".
		string rawFileName = ret.DownloadURL.Substring(ret.DownloadURL.LastIndexOf('/') + 1);
		if(rawFileName.LastIndexOf('?') > 0) {
			rawFileName = rawFileName.Substring(0, rawFileName.LastIndexOf('?'));
		}
		int extensionIdx = rawFileName.LastIndexOf('.');
		string extension = string.Empty;
		if(extensionIdx >= 0) {
			extension = rawFileName.Substring(extensionIdx);
			rawFileName = rawFileName.Substring(0,extensionIdx);
		}

		ret.FileSize = patch.PatchSize;
		ret.Hash = string.IsNullOrEmpty(patch.Hash) ? 0 : uint.Parse(patch.Hash);
		// Keeps only the last two decimal digits, so GameVersion 1203 gives 3.
		ret.Version = patch.GameVersion % RELEASE_VERSION_DIVISOR; 

		// A file name with no underscore makes Substring throw ArgumentOutOfRangeException.
		ret.Name = rawFileName.Substring(0,rawFileName.LastIndexOf('_'));
		ret.LocalPath = localDirectory + rawFileName + extension;
		ret.NeedsDownload = true;

		return ret;
	}

	private SkyVuPatch ()
	{
	}
	
	public static SkyVuPatch FromData(string data)
	{
		SkyVuPatch ret = new SkyVuPatch ();

		int idx = 0;
		int length = data.IndexOf("\\|/") - idx;
		ret.Name = data.Substring(idx, length);
		// Skips the field and the three-character separator, so the fields must be read in the
		// order toData writes them.
		idx += length + 3;

		length = data.IndexOf("\\|/", idx) - idx;
		ret.LocalPath = data.Substring(idx, length);
		idx += length + 3;

		length = data.IndexOf("\\|/", idx) - idx;
		ret.DownloadURL = data.Substring(idx, length);
		idx += length + 3;

		length = data.IndexOf("\\|/", idx) - idx;
		ret.FileSize = int.Parse(data.Substring(idx, length));
		idx += length + 3;

		length = data.IndexOf("\\|/", idx) - idx;
		ret.Hash = uint.Parse(data.Substring (idx, length));
		idx += length + 3;

		length = data.IndexOf("\\|/", idx) - idx;
		ret.Version = int.Parse(data.Substring(idx, length));
		idx += length + 3;

		ret.NeedsDownload = bool.Parse(data.Substring(idx));

		return ret;
	}

	public bool OutOfDate(SkyVuPatch patch)
	{
		return this.Version < patch.Version;
	}
	
	public string toData()
	{
		string sep = "\\|/";
		return Name + sep + LocalPath + sep + DownloadURL + sep + FileSize + sep + Hash + sep + Version + sep + NeedsDownload;
	}

	public bool HashInvalid(byte[] buffer) {
		// Recomputes the CRC over the whole buffer with a fixed seed and reports any mismatch with
		// Hash.
		return Hash != Crc32.Compute (0x7A69, buffer);
	}

}
