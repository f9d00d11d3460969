/*
 * Saves and loads a GameObject through its components. Write keeps only the components that have a
 * registered ES2Type, then writes their count followed by a hash and data pair for each one. Read
 * must consume exactly that layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ES2_GameObject : ES2Type{
	// Constructors.
	public ES2_GameObject() : base(typeof(GameObject)){}
	
	// Public methods.
	public override void Write(object data, ES2Writer writer){
		// Get components.
		Component[] components = ((GameObject)data).GetComponents(typeof(Component));
		List<Component> properComponents = new List<Component>();
		for(int i=0; i<components.Length; i++){
			// Components with no ES2Type are dropped silently, so they are never written and the
			// count covers only the ones kept.
			if(ES2TypeManager.GetES2Type(components[i].GetType()) != null){
				properComponents.Add(components[i]);
			}
		}
		
		// Write components.
		writer.Write(properComponents.Count);
		for(int i=0; i<properComponents.Count; i++){
			Component c = properComponents[i];
			ES2Type es2Type = ES2TypeManager.GetES2Type(c.GetType());
			// The hash is written before the data so Read can look up the right ES2Type before it
			// reads the component.
			writer.Write(es2Type.hash);
			writer.Write(c);
		}
	}
	
	public override void Read(ES2Reader reader, object c){
		GameObject go = (GameObject)c;
		
		// Read components.
		int length = reader.Read<int>();
		for(int i=0; i<length; i++){
			ES2Type es2Type = ES2TypeManager.GetES2Type(reader.Read<int>());
			// An existing component of that type is reused, and one is added only if it is
			// missing, so loading into a live object updates it instead of duplicating it.
			Component component = go.GetComponent(es2Type.type);
			if(component == null){
				component = go.AddComponent(es2Type.type);
			}
			reader.Read<object>(es2Type, component);
		}
	}
	
	public override object Read(ES2Reader reader){
		GameObject go = new GameObject();
		this.Read(reader, go);
		return go;
	}
}
