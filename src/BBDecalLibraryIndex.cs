/*
 * A shared registry of decal libraries, loaded once from the Resources asset "bbDecalIndex". Every
 * access to Instance drops destroyed libraries, and Add also removes duplicates before adding.
 */
using UnityEngine;
using System.Collections.Generic;

public class BBDecalLibraryIndex : ScriptableObject {
	private static BBDecalLibraryIndex instance;
	public static BBDecalLibraryIndex Instance{get{
		if(instance == null){
			instance = Resources.Load("bbDecalIndex") as BBDecalLibraryIndex;
		}
		if(instance != null){
			// Unity's == treats destroyed assets as null, so deleted libraries are pruned here.
			instance.libraries.RemoveAll(delegate (BBDecalLibrary s) {return s == null;});
		}
		return instance;
	}}
	public List<BBDecalLibrary> libraries;
	public void Add(BBDecalLibrary addLibrary){
		if(libraries == null)
			libraries = new List<BBDecalLibrary>();
		libraries.RemoveAll(delegate (BBDecalLibrary s) {return s == null;});
		// Pairwise duplicate removal from the back: [A, B, A] removes index 2 and leaves [A, B].
		for(int i=0;i<libraries.Count;i++){
			for(int j=libraries.Count-1;j>i;j--){
				if(libraries[j] == libraries[i] && i != j){
					libraries.RemoveAt(j);
				}
			}
		}
		if(!libraries.Contains(addLibrary))
			libraries.Add(addLibrary);
	}
	
	public BBDecalLibrary GetByIndex(int index){
		return libraries[index];	
	}
	public int IndexOf(BBDecalLibrary library){
		// A null library maps to index 0 whenever any library exists.
		if(library == null && libraries != null && libraries.Count > 0)
			return 0;
		return libraries.FindIndex(delegate(BBDecalLibrary s){return s == library;});
	}
	
	public string[] LibraryNames(){
		string[] result = new string[libraries.Count];
		for(int i=0;i<result.Length;i++){
			result[i] = libraries[i].name;	
		}
		return result;
	}
}
