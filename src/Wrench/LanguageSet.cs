/*
 * Extends the string map of VariableSet with child sets filed under group names, so a dotted key
 * is split at its last dot and answered by the child for that prefix. Children come from text
 * content or from a LanguageLoader on demand, or an OnGroupResolve callback answers in their
 * place.
 */
using System;
using System.Collections.Generic;

namespace Wrench 	{
public class LanguageSet : VariableSet {
	
	public    string          Name;
    public    string          Code;
    public    string          Group;
    public    Boolean         GoesLeftwards;
    public    LanguageLoader  Loader;
    public    GroupResolve    OnGroupResolve;
    
    /// <summary>
    /// Child sets keyed by their Group, with a null Group filed under the empty string; null until
    /// the first child is added.
    /// </summary>
    public    Dictionary< string, LanguageSet > ExtraGroups;
    
    public LanguageSet() {
    }
    public LanguageSet(string content, LanguageLoader loader) : this(content, String.Empty) 
    {
    	Loader = loader;
    }
    public LanguageSet(string content) : this( content, String.Empty ) {
    }
    /// <summary>
    /// An empty or null group leaves Group null.
    /// </summary>
    public LanguageSet( string content, string group ) {
        
        if ( group != string.Empty)
            Group = group;
            
        SetContent( content );
    }
	
    /// <summary>
    /// Null content is ignored; otherwise the lexed text is handed, with this set, to a
    /// LanguageElement, which this method does not keep.
    /// </summary>
    public void SetContent( string content ) {
        
    	if ( content == null )
            return;
        
        MLLexer lexer = new MLLexer( content );
        LanguageElement element = new LanguageElement( this, lexer );
    }
    
    public Boolean ContainsGroup( string group ) {
        
        if ( ExtraGroups == null )
            return false;
        
        return ExtraGroups.ContainsKey( group );
    }
    
    /// <summary>
    /// Fetches the group in this set's Code from the Loader, names it and caches it in ExtraGroups
    /// so later lookups skip the loader; returns null when there is no Loader or no result.
    /// </summary>
    public LanguageSet LoadGroup( string groupName ) {
        
           if ( Loader == null )
            return null;
        
        LanguageSet group = Loader.GetGroup( groupName, Code );
        
        if ( group != null ) {
            
            group.Group = groupName;
            this.AddGroup( group );
        }
        
        return group;
    }
    
    public LanguageSet AddGroup( string content ) {
    	// A null group files the new child under the empty-string key.
    	return AddGroup( content, null );
    }
    public LanguageSet AddGroup( string content, string group ) {
        
        LanguageSet loader = new LanguageSet( content, group );
        loader.Loader = Loader;
        
        this.AddGroup( loader );
        
        return loader;
    }
    
    public void AddGroup( LanguageSet group ) {
        
        if ( group == null )
            return;
        
        if ( ExtraGroups == null )
            ExtraGroups = new Dictionary< string, LanguageSet >();
        
        string g = group.Group;
        
        if ( g == null ) { g = string.Empty; }
        
        ExtraGroups[ g ] = group;
    }
    
    public void RemoveGroup( string group ) {
        
        if ( ExtraGroups.Count == 1 )
            ExtraGroups = null;
        else
            ExtraGroups.Remove( group );
    }
    
    /// <summary>
    /// Example: "menu.file.open" gives group "menu.file" and key "open". A stored child answers
    /// "open"; otherwise OnGroupResolve gets ["menu","file","open"] plus the code; otherwise the
    /// group is loaded; and if that fails, this map is searched for the whole code. With no dot, or
    /// while ExtraGroups is null, only this map is searched.
    /// </summary>
    public override string GetValue( string code ) {
        
        if ( ExtraGroups != null ) {
            
            int i = code.LastIndexOf( '.' );
            
            if ( i != -1 ) {
                
                string group = code.Substring( 0, i );
                LanguageSet set;
                
                if ( !ExtraGroups.TryGetValue( group, out set ) ) {
                    
                    if ( OnGroupResolve != null ) {
                        
                        var splits = code.Split( '.' );
                        return OnGroupResolve( splits, code );
                    }   else    {
                        
                        set = this.LoadGroup( group );
                        
	                    if ( set == null )
	                        return base.GetValue( code );
                    }
                }
                
                return set.GetValue( code.Substring( group.Length + 1 ) );
            }
        }
        
        return base.GetValue( code );
    }
}
}
