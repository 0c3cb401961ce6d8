using UnityEngine;

/// <summary>
/// Base class that provides Singleton pattern for any derived classes.
/// </summary>
public class Singleton< T > where T : class, new() 
{
	private static T _instance = default( T );
		
	/// <summary>
	/// Created on first access. T needs a public parameterless constructor.
	/// </summary>
	public static T Instance 
	{ 
		get 
		{  
			if( _instance == null )
			{
				_instance = new T();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// The next Instance access creates a new object.
	/// </summary>
	public static void Destroy()
	{
		_instance = default( T );
	}
}
