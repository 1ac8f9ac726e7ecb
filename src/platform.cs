using UnityEngine;

public class platform {
    public static string platformString
    {
		get {
			return 
			#if UNITY_IPHONE
			"iphone";
			#elif UNITY_ANDROID
			"android";
			#elif UNITY_WINRT
			"winrt";
			#elif UNITY_STANDALONE_WIN
			"win";
			#elif UNITY_EDITOR
			platformStringInEditor;
			#else
			// others
			"others";
			#endif
		}
	}

	public static string platformStringInEditor
    {
		get {
			return 
			#if UNITY_EDITOR_WIN
			"win";
			#elif UNITY_EDITOR_OSX
			"osx";
			#elif UNITY_EDITOR_LINUX
			"linux";
			#elif UNITY_EDITOR_IPHONE
			"iphone";
			#elif UNITY_EDITOR_ANDROID
			"android";
			#elif UNITY_EDITOR_WINRT
			"winrt";
			#else
			// others
			"others";
			#endif
		}
	}
}
