/*
 * Groups emoji sprites under a pack name; GetSpriteEmo returns the first sprite whose asset name
 * equals the given name, or null when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/EmoResource", order = 1)]
public class EmoResource : ScriptableObject
{
    public string patchName;

    public string patchDisplayName;

    public List<Sprite> sprEmos;

    public Sprite GetSpriteEmo(string name)
    {
        return sprEmos.FirstOrDefault((Sprite a) => a.name.Equals(name));
    }
}
