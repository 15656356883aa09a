/*
 * Defines a tag (token text, sprite name, placeholder length) and the Replacement made for each
 * occurrence, which stores where the mesh placed its placeholders and sizes and positions its
 * image during Update.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class TaggedText
{
	[System.Serializable]
    public class Tag
    {
        public string Text;
        public string LoadName;
        public int PlaceholderCount;

		public Tag(string text, string loadName, int placeholderCount)
        {
            Text = text;
            LoadName = loadName;
            PlaceholderCount = placeholderCount;
        }

        public string ReplacementText
        {
            get { return string.Format("<color=#00000001>{0}</color>", new string('W', PlaceholderCount)); }
        }
        public Replacement GetReplacement(int index, TaggedText taggedText)
        {
            // 17 is the length of the opening color tag, so StartPos points at the first W and
            // EndPos just past the last.
            return new Replacement(this, index + 17, index + 17 + PlaceholderCount);
        }
    }
	//대체
	public class Replacement
    {
        public Tag Tag;
        public int StartPos;
        public int EndPos;
        
        private Image m_image;
        private Vector3 m_position;
        private float m_width;
        private float m_aspectRatio;
        private bool m_isShown;

        public Replacement(Tag tag, int startPos, int endPos)
        {
            Tag = tag;
            StartPos = startPos;
            EndPos = endPos;
        }

        public void ShowImage(Vector3 center, float width)//return 할 수 없기 때문에 대입을 시켜준다
        {
            m_isShown = true;
            m_position = center;
            m_width = width;
        }

        public void HideImage()
        {
            m_isShown = false;
        }
        
        public void Update(TaggedText taggedText)
        {
            // A hidden replacement only disables its image; otherwise the image is fetched once
            // and sized to the placeholder width with the sprite's height/width ratio: a 64×32
            // sprite at width 30 gets 30×15.
            if (!m_isShown)
            {
                if (m_image)
                {
                    m_image.enabled = false;
                }
                return;
            }
            if (m_image == null)
            {
                m_image = taggedText.GetImage(Tag.LoadName);
                m_aspectRatio = m_image.sprite.rect.height / m_image.sprite.rect.width;
            }
            m_image.rectTransform.anchoredPosition = m_position;
            m_image.rectTransform.sizeDelta = new Vector2(m_width, m_width * m_aspectRatio);
            if (!m_image.enabled)
            {
                m_image.enabled = true;
            }
            // First sibling draws it before the text's other children.
            m_image.rectTransform.SetAsFirstSibling();
        }
    }
}
