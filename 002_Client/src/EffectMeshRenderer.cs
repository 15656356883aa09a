/*
 * Holds the secondary trail mesh that TrailMeshRenderer fills through its IHandler interface. It
 * also supplies the width offset, gradient and fade length that shape that mesh. Initialize must
 * run before any handler call, because m_mesh is null until then.
 */
using UnityEngine;

/// <summary>
/// 拖尾特效网格
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class EffectMeshRenderer : MonoBehaviour, TrailMeshRenderer.IHandler
{
	[SerializeField]
	private float m_widthOffset = 0;

	[SerializeField]
	private UnityEngine.Gradient m_gradient;

	private Mesh m_mesh;

	[SerializeField]
	private float m_leftRightCrossFade = 0.5f;

	public void Initialize()
	{
		// 初始化mesh
		m_mesh = new Mesh();
		m_mesh.bounds = new Bounds(Vector3.zero, Vector3.one);
		GetComponent<MeshFilter>().mesh = m_mesh;
	}

	void TrailMeshRenderer.IHandler.OnFxVerticesOffset(bool isShow, System.Collections.Generic.List<Vector3> fxVertices, System.Collections.Generic.List<Vector2> uv, System.Collections.Generic.List<int> trianglesInch, System.Collections.Generic.List<Color> color)
	{
		// The mesh is cleared first, so a hide request leaves it empty.
		m_mesh.Clear();
		if (!isShow)
		{
			return;
		}

		m_mesh.SetVertices(fxVertices);
		m_mesh.SetUVs(0, uv);
		m_mesh.SetTriangles(trianglesInch, 0);
		m_mesh.SetColors(color);
	}

	void TrailMeshRenderer.IHandler.ClearMesh()
	{
		m_mesh.Clear();
	}

	float TrailMeshRenderer.IHandler.OffsetWidth { get { return m_widthOffset; } }

	UnityEngine.Gradient TrailMeshRenderer.IHandler.Gradient { get { return m_gradient; } }

	/// <summary>
	/// Floored at 0.1 because TrailMeshRenderer divides by this value; a serialized 0 becomes 0.1.
	/// </summary>
	float TrailMeshRenderer.IHandler.LeftRightCrossFade { get { return Mathf.Max(0.1f, m_leftRightCrossFade); } }
}
