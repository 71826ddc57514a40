using UnityEngine;

/// <summary>
/// Provides a singleton instance which properly implements a lazy singleton pattern.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : class
{
	/// <summary> An instance of the singleton class.</summary>
	private static T _instance = null;

	#region Singleton class properties

	/// <summary>
	/// Gets a singleton instance of the provided type.
	/// </summary>
	public static T Instance
	{
		// Looking up Instance can create the object, so merely reading it adds a GameObject under
		// "Singletons" if none exists.
		get
		{
			// Use IsInstance to check for an instance without creating one.
			if (_instance == null)
			{
				// Attempt find the target singleton object
				CreateObject();
			}

			// Return the singleton
			return _instance;
		}
		private set { _instance = value; }
	}

	/// <summary>
	/// Gets a value indicating whether an instance of the singleton class currently exists.
	/// </summary>
	public static bool IsInstance
	{
		get { return _instance != null; }
	}

	#endregion

	#region Singleton class methods

	/// <summary>
	/// Awakes this instance.
	/// </summary>
	protected virtual void Awake()
	{
		// A second copy, whether placed in a scene or carried over by DontDestroyOnLoad, destroys
		// itself so the first instance stays.
		if (_instance != null)
		{
			// Destroy this game object if there is already an instance of this object in the scene
			Destroy(gameObject);
		}
		else
		{
			// Assign a reference for this singleton instance and initialize it
			DontDestroyOnLoad(gameObject);
			// Assigned before Initialize so overrides can already read Instance without recursing
			// into CreateObject.
			_instance = this as T;
			Initialize();
		}
	}

	/// <summary>
	/// Start is called after the awake method. 
	/// Will be inherited by the inheriting class without providing its own overridden method.
	/// </summary>
	protected virtual void Start()
	{
	}

	/// <summary>
	/// Destroy the singleton instance upon deletion of the game object.
	/// </summary>
	protected virtual void OnDestroy()
	{
		// Destorys the singleton on deletion of the game object (in case if the singleton instnace was created twice, for example)
		if (_instance == this)
		{
			// Only the live instance clears the field; a destroyed duplicate must not null out the
			// instance that survives.
			_instance = null;
		}
	}

	/// <summary>
	///  Initialization code for the singleton object can be place here instead of the Awake method. 
	///  The Awake method will automatically call this method once the singleton instance is properly referenced.
	/// </summary>
	protected virtual void Initialize()
	{
	}

	/// <summary>
	/// Searches for the container of singleton objects. If not found, it is created; then a new GameObject 
	/// with the singleton as the target of its Component will be cretaed by this method.
	/// </summary>
	private static void CreateObject()
	{
		// Attempt to find the container object for singletons
		GameObject singletons = GameObject.Find("Singletons");
		// The container is created once and persists across scene loads, so all singletons share
		// one parent.
		if (singletons == null)
		{
			singletons = new GameObject("Singletons");
			DontDestroyOnLoad(singletons);
		}

		// Create a new singleton object each time a new class of singleton type is required
		var type = typeof(T);
		// Adding T as a component runs its Awake right away, which sets _instance, so the getter
		// can return it straight after this call.
		var child = new GameObject(type.Name, type);
		child.transform.parent = singletons.transform;
	}

	#endregion
}
