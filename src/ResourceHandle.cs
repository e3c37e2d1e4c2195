using UnityEngine;

/// <summary>
/// A common view of loads that finish directly and loads that go through an AssetBundleRequest.
/// </summary>
public interface ResourceHandle<T>
{
    T Resource { get; }
    bool isDone { get; }
    float progress { get; }
}

public class DefaultResourceHandle<T> : ResourceHandle<T>
{
    public DefaultResourceHandle()
    {
        Resource = default(T);
        _isDone = false;
        progress = 0.0f;
    }

    public T Resource { get; set; }

    /// <summary>
    /// Setting isDone to true forces progress to 1. Setting it to false leaves progress unchanged.
    /// </summary>
    public bool isDone { get { return _isDone; } set { _isDone = value; if (_isDone) progress = 1.0f; } }

    public float progress { get; set; }

    private bool _isDone = false;
}

public class BundleResourceHandle<T> : ResourceHandle<T> where T : UnityEngine.Object
{
	public BundleResourceHandle()
	{ 
		
	}

	/// <summary>
	/// Until Request is assigned, Resource is null, isDone is false and progress is 0; a load whose
	/// bundle failed to download gets no Request and is done with a null Resource.
	/// </summary>
	public T Resource { get { return Request != null ? (T)Request.asset : null; } }
	
	public bool isDone { get { return Request != null ? Request.isDone : BundleFailed; } }
	
	public float progress {  get { return Request != null ? Request.progress : 0.0f; } }

    public AssetBundleRequest Request { get; set; }

    public bool BundleFailed { get; set; }
}
