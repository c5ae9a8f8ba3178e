/*
 * Attribute carrying a config entry's name, field name, type, default and current value.
 */
using UnityEngine;
using KiiCorp.Cloud.Storage;
using System;

public class ConfigAttribute : System.Attribute
{  
	public ConfigAttribute (){
	}

	public string Name { get; set;}

	public object DefaultValue { get; set;}

	public 	Type FieldType{ get; set;}

	public object Value { get; set;}

	public string FieldName {get;set;}

}
