/*
 * Text that shows images in place of configured [tag] tokens. Setting text parses tokens into
 * invisible placeholder characters plus Replacement records; each mesh build then finds where the
 * placeholders landed and stores a center and width per replacement, and the next Update moves the
 * images there. Images are pooled per text and released on every new text.
 */
using DevCommon;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class TaggedText : Text
{
	public TaggedTextConfig m_config;

	[TextArea(3, 10), SerializeField]
	private string m_serializeText;

    /// <summary>
    /// Raw text with tags; base.text holds the parsed form.
    /// </summary>
    private string m_text;
	private List<Replacement> m_replacements;
	/// <summary>
	/// Set after each mesh build so Update places images only once per build.
	/// </summary>
	private bool m_needUpdate;

	//////////////////////////////////////////////////////////////////////

	private List<ReusableImage> m_images = new List<ReusableImage>();

	//image 를 테그 행으로 불러올 때 이미 생성된 images
	class ReusableImage
	{
		public Image Image;
		public bool IsUsing;

		public ReusableImage(Image image, bool isUsing)
		{
			Image = image;
			IsUsing = isUsing;
		}
	}


	protected override void Awake()
    {
		base.Awake();

		// Routes the serialized text through the text setter so tags are parsed at startup.
		text = m_serializeText;
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
	{
		base.OnPopulateMesh(toFill);

		if (m_replacements == null)
			return;

		var vertices = new List<UIVertex>();
        toFill.GetUIVertexStream(vertices);

		int i = 0;
		for (; i < m_replacements.Count; i++)
		{
			var replacement = m_replacements[i];

			//UIVertex
			int placeholderLength = replacement.EndPos - replacement.StartPos;
			// Index math counts every character of the parsed string, markup included, as six
			// vertices: StartPos 20 with 3 placeholders covers vertices 120 to 138.
			int startIndex = replacement.StartPos * 6;
			int endIndex = startIndex + placeholderLength * 6;
			// A replacement beyond the generated vertices stops the loop; it and all later ones
			// are hidden below.
			if (endIndex > vertices.Count)
			{
				break;
			}

			int rowIndex = 0;

            //startIndex와 첫번째 인덱스 는 이미지 넘어가는 시작부분에 있어야 같은 라인을 가진다.
            int startVIndex = replacement.StartPos * 6;
			int v1Index = startVIndex;
			int v2Index = v1Index;
			float tempWidth = 0f;

			int finalV1Index = startVIndex;
			int finalV2Index = v1Index;
			float finalWidth = tempWidth;

			// Tracks the current line's start; a change in y marks a wrap, and the widest
			// single-line run is kept for the image.
			for (int j = replacement.StartPos; j < replacement.EndPos; j++)
            {
				// Vertex j*6 is read as character j's left top corner and j*6+1 as its right one.
				int targetIndex = j * 6 + 1;

				if (vertices[targetIndex].position.y == vertices[v1Index].position.y)
                {
					v1Index = targetIndex;//새로운 라인의 끝부분
				}
                else
                {
					startVIndex = j * 6;
					v1Index = targetIndex;
                }

				v2Index = v1Index;
				tempWidth = vertices[v2Index].position.x - vertices[startVIndex].position.x;
				if (tempWidth > finalWidth)
                {
					finalWidth = tempWidth;
					finalV1Index = startVIndex;
					finalV2Index = v1Index;
				}

				rowIndex++;
			}

			// Averages the run's first vertex with the one after its last right vertex, the
			// opposite corner, to get the run's center.
			var center = (vertices[finalV1Index].position + vertices[finalV2Index + 1].position) / 2;
			var offset = rectTransform.pivot - rectTransform.rect.center; // 센터는 VertexHelper에 기반하지 않으니 각 텍스트마다 변화되는 센터 값을 구해서 그 값을 빼서 기본 포지션을 맞춰줌
			center += new Vector3(offset.x, offset.y);
			replacement.ShowImage(center, finalWidth);
		}
		for (; i < m_replacements.Count; i++)
		{
			m_replacements[i].HideImage();
		}

		//Update 함수를 한번만 실행하도록 하는 변수
		m_needUpdate = true;
	}

	[ContextMenu("Update")]
	public void Update()
	{
		//변경된 부분이 없다면 실행 위치와 횟수를 최적화시키기 위해 return처리
		if (!m_needUpdate)
			return;
		m_needUpdate = false;

		if (m_replacements == null)
			return;

		// Replacements claim and place images first, so images still unused afterward can be
		// disabled.
		for (int i = 0; i < m_replacements.Count; i++)
		{
			m_replacements[i].Update(this);
		}

		for (int i = 0; i < m_images.Count; i++)
		{
			if (!m_images[i].IsUsing && m_images[i].Image.enabled)
			{
				m_images[i].Image.enabled = false;
			}
		}
    }

    //이미지파일을 불러옴.
    internal Image GetImage(string loadName)
	{
		// Loads the sprite, then reuses the first unused pooled image or creates a new Image
		// child; either way it is marked in use.
		Sprite sprite;
        using (var param = new AssetParameter())
        {
            sprite = AssetBundleManager.LoadAsset<Sprite>(loadName, param);
        }

		foreach (var image in m_images)
		{
			if (!image.IsUsing)
			{
				image.IsUsing = true;
				image.Image.sprite = sprite;
				return image.Image;
			}
		}

		var newImage = Create<Image>(loadName); // 이미지를 자동으로 생성하는 코드
		newImage.transform.SetParent(transform, false);
		newImage.sprite = sprite;

		m_images.Add(new ReusableImage(newImage, true));
		return newImage;
	}

	T Create<T>(string name) where T : MonoBehaviour
	{
		var go = new GameObject(name); // 이미지를 자동으로 생성하는 코드
		var result = go.AddComponent<T>();
		return result;
	}

	string ParseText(string text, ICollection<Replacement> replacements)
	{
		// Copies text, replacing each [name] that matches a tag with its placeholder text and
		// recording a Replacement at the output position; unclosed brackets and unknown names such
		// as [x] are copied as they are.
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}

		var stringBuilder = new StringBuilder();

		int curPos = 0;
		while (curPos < text.Length)
		{
			if (text[curPos] == '[')
			{
				int endIndex = text.IndexOf(']', curPos + 1);
				if (endIndex != -1)
				{
					string tagText = text.Substring(curPos + 1, endIndex - (curPos + 1));

					// The first tag whose text matches exactly is used.
					var tag = m_config.Tags.FirstOrDefault(t => t.Text == tagText);
					if (tag != null)
					{
						replacements.Add(tag.GetReplacement(stringBuilder.Length, this));

						stringBuilder.Append(tag.ReplacementText);
						curPos = endIndex + 1;

						continue;
					}
				}
			}

			stringBuilder.Append(text[curPos]);			//Add가 아니라 이렇게 문자열을 Append 해줌
			curPos++;
		}
		return stringBuilder.ToString();
	}

	private void Apply(string text)
	{
		m_replacements = new List<Replacement>(); // 이거는 Replacement를 필드로 담아준 곳

		//재사용 가능한 이미지를 찾아서 생성하거나 바깥쪽에 재활용할 이미지 있으면 연결시킴
		for (int i = 0; i < m_images.Count; i++)
		{
			// Every pooled image is released before parsing; the new replacements reclaim them
			// through GetImage in the next Update.
			m_images[i].IsUsing = false;
		}

        //각 문자마다에 tag 부여
		base.text = ParseText(m_text, m_replacements);
	}

	public override string text
	{
		get { return m_text; }
		set
		{
			// Only a changed value reparses; the getter returns the unparsed text.
			string v = string.IsNullOrEmpty(value) ? string.Empty : value;
			if (m_text != v)
			{
				m_text = value;
				Apply(m_text);
			}
		}
	}
}
