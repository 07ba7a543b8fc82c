/*
 * Keeps string values under string codes, where storing null deletes a code and reads prefer a
 * modified form of the key; TypeData adds two pass-through helpers over System.Type reflection.
 */
using System;
using System.Collections.Generic;

namespace Wrench 	{
public class VariableSet {
    
    public Dictionary< string, string > Map;

    public VariableSet() {
        
        Map = new Dictionary< string, string >();
    }

    public void Clear() {
        
        Map.Clear();
    }
    
    public void Add( string code, string value ) {
        
        this.SetValue( code, value );
    }
    
    public void Remove( string code ) {
        
        this.SetValue( code, null );
    }
    
    /// <summary>
    /// Checks the bare key in Map only, so it sees neither the modified key form nor, in
    /// LanguageSet, child groups.
    /// </summary>
    public bool Contains( string code ) {
        
        return Map.ContainsKey( code );
    }
    
    /// <summary>
    /// Looks up code + Text.VariableModifiers first and falls back to the bare code; returns null
    /// when neither exists.
    /// </summary>
    public virtual string GetValue( string code ) {
        
        string result;

        if ( Map.TryGetValue( code + Text.VariableModifiers, out result ) == false )
            Map.TryGetValue( code, out result );

        return result;
    }
    
    public virtual void SetValue( string code, string value ) {
        
        if ( value == null ) {
            
            Map.Remove( code );
            return;
        }
        
        Map[ code ] = value;
    }
    
    public string this[ string code ] {

        get { return GetValue( code ); }
        set { SetValue( code, value ); }

    } 
}

public static class TypeData {
	public static Boolean IsSubclassOf( Type toCheck, Type classOf ) {
		return toCheck.IsSubclassOf( classOf );
	}
	
	public static Type[] GenericArguments( Type forType ) {
		return forType.GetGenericArguments();
	}
}
}
