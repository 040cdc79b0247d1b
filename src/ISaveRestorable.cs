/*
 * Contract for objects that write themselves as XML under a parent element and read themselves
 * back with a TiledLevel.
 */
using UnityEngine;
using System.Xml;

public interface ISaveRestorable 
{
	string XMLElementName();
	GameObject prefabObject();
	void ToXML(XmlDocument doc, XmlElement parent);
	void FromXML(XmlElement elt, TiledLevel tiledLevel);
}
