/*
 * Holds textures keyed by string, plus a flag that starts false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppUserTextures {
    public bool isDefault = false;
	public IDictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
}
