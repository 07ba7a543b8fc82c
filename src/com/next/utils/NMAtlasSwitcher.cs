/*
 * Points NGUI reference atlases at HD or SD variants loaded from Resources, chosen by screen
 * megapixels. UpdateAtlasesXXX collects the distinct reference atlases used by sprites under an
 * object and tries the customization, default and SD fallback paths in turn. It then sets the
 * replacement and refreshes the sprites.
 */
using UnityEngine;
using com.next.utils;
using System.Collections.Generic;
using System.IO;

namespace com.next.utils
{
public class NMAtlasSwitcher : MonoSingleton<NMAtlasSwitcher> {
	public string AtlasPath = "Atlases";
	public string CustomAtlasPath = "Atlases" + Path.AltDirectorySeparatorChar + "Customization";
	public float QualityMPThreshold = 1.5f;
	public string SDSuffix = " SD";
	public string HDSuffix = " HD";
	public NMAtlasSwitcher () {}
	
	public void UpdateAtlasesXXX(GameObject go){
		// Passing true includes sprites on inactive objects.
		UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
		
		List<UIAtlas> referenceAtlases = getReferenceAtlasesUsedInSprites(sprites);
		foreach(UIAtlas atlas in referenceAtlases){
            UIAtlas reference = atlas;
			string atlasName = atlas.name;
			if(isHDScreen()){
				atlasName += HDSuffix;
			}else{
				atlasName += SDSuffix;
			}
			
			// For an atlas named "Menu" on an HD screen the tries are "Atlases/Customization/Menu
			// HD", then "Atlases/Menu HD", then "Atlases/Menu SD". If all of them fail, the atlas
			// is left unchanged.
			string path = CustomAtlasPath + Path.AltDirectorySeparatorChar + atlasName;
			UIAtlas replacement = loadAtlas(path);
			if(replacement == null){
				path = AtlasPath + Path.AltDirectorySeparatorChar + atlasName;
				replacement = loadAtlas(path);
				if(replacement == null){
					TBLog.LogInfo("NMAtlasSwitcher: no atlas at "+path+" -> no hd/sd switch");
					//fallback default atlas (using SD Suffix)
					if(replacement == null){
						path = AtlasPath + Path.AltDirectorySeparatorChar + atlas.name + SDSuffix;
						replacement = loadAtlas(path);
						if(replacement == null){
							TBLog.LogInfo("NMAtlasSwitcher: no atlas at "+path+" -> fallback failed");
							continue;
						}
					}
				}
			}
			reference.replacement = replacement;
			// ensure update
			foreach(UISprite sprite in sprites) {
				sprite.MarkAsChanged(); 
			}
		}
	}
	
	private List<UIAtlas> getReferenceAtlasesUsedInSprites(UISprite[] sprites){
		List<UIAtlas> atlases = new List<UIAtlas>(); 
		foreach( UISprite sprite in sprites ){
			UIAtlas atlas = sprite.atlas;
			if(atlas != null && isReferenceAtlas(atlas.name) && !atlases.Contains(atlas)){
				atlases.Add(atlas);
			}
		}
		return atlases;
	}
	
	// HD
	private bool isHDScreen(){
		// 1920x1080 is about 2.07 megapixels, above the 1.5 threshold, so it counts as HD;
		// 1280x720, at 0.92, counts as SD.
		float res = (Screen.width*Screen.height) / 1000000f;
		if(res > QualityMPThreshold){
			return true;
		}
		return false;
	}
	
	private bool isReferenceAtlas(string name){
		if(name.Length < SDSuffix.Length){
			return true;
		}
		// The slice length comes from SDSuffix, so the HD test matches only while both suffixes
		// have equal length. Names ending in either suffix are treated as variants, not as
		// references.
		string end = name.Substring(name.Length-SDSuffix.Length);
		if(end.Equals(SDSuffix) || end.Equals(HDSuffix)){
			return false;
		}
		return true;
	}
	
	private UIAtlas loadAtlas(string path){
		UIAtlas atlas =  Resources.Load(path, typeof(UIAtlas)) as UIAtlas;
		return atlas;
	}
	
}
}
