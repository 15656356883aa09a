/*
 * Measures how tall a Text component would render a string at its current rect width and height
 * settings, then adds a fixed offset to the result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UITableView
{
    internal static class UITableViewUtil
    {
        public static float GetHeight(Text text, string content, float offset)
        {
            TextGenerationSettings settings = text.GetGenerationSettings
                (new Vector2(text.rectTransform.rect.width, text.rectTransform.rect.height));
            TextGenerator generator = new TextGenerator();
            return generator.GetPreferredHeight(content, settings) + offset;
        } 
    }
}
