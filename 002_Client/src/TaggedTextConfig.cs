/*
 * Asset holding the tag definitions TaggedText matches in its text.
 */
using UnityEngine;

public class TaggedTextConfig : ScriptableObject
{
    public TaggedText.Tag[] Tags;
}
