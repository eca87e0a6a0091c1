/*
 * Holds a dictionary of sprites looked up by string key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppSprites
{
    public IDictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
}
