// Stand-in for 2D Toolkit (tk2d*), which can't be had here: sprites named from their collection,
// text meshes and buttons. Art is a blank placeholder: a sprite definition is just a name.
using System.Linq;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : Object
{
	public tk2dSpriteDefinition[] spriteDefinitions;
}

public class tk2dSpriteCollection : Object
{
	public tk2dSpriteCollectionData spriteCollection;
}

public class tk2dSprite : Component
{
	public Color color = new Color(1, 1, 1, 1);
	public tk2dSpriteCollectionData Collection;
	public tk2dSpriteDefinition CurrentSprite { get; private set; }

	public void SetSprite(string name)
	{
		SetSprite(Collection, name);
	}

	/// <summary>A name that the collection lacks leaves the sprite as it was.</summary>
	public void SetSprite(tk2dSpriteCollectionData collection, string name)
	{
		tk2dSpriteDefinition definition = collection == null ? null : collection.spriteDefinitions.FirstOrDefault(d => d.name == name);
		if (definition == null)
		{
			Debug.Log("sprite " + name + " is not in the collection of " + gameObject.name);
			return;
		}
		Collection = collection;
		CurrentSprite = definition;
	}
}

public class tk2dTextMesh : Component
{
	public string text;
}

/// <summary>Sends its message when pressed; the host presses only an enabled one.</summary>
public class tk2dButton : Behaviour
{
}
