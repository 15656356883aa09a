/*
 * Builds a ribbon mesh along a moving path, plus an optional wider effect ribbon handed to an
 * IHandler. AddPoint appends a point with its spread direction and segment length, trims the
 * oldest part when the total length passes maxDist, and marks the mesh dirty. Update then rebuilds
 * the mesh at most once per frame through Apply. ClearAll returns a copy of the point data and
 * disables the component, and Initialize can take that data back. Initialize must run before the
 * first rebuild, since it creates the mesh and stores the handler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 拖尾管理器
/// </summary>
public class TrailMeshRenderer : MonoBehaviour
{
    /// <summary>
    /// 初始化，可从缓存数据恢复拖尾
    /// </summary>
    public void Initialize(IHandler handler, CacheMeshData cacheMeshData)
    {
        // Re-enabling lets Update run again after ClearAll has disabled the component.
        enabled = true;

        if (handler == null)
        {
            throw new System.ArgumentNullException("No Handler in TrailMeshRenderer");
        }
        m_handler = handler;

        // 初始化mesh
        m_mesh = new Mesh();
        m_mesh.bounds = new Bounds(Vector3.zero, Vector3.one);

        if (cacheMeshData != null)
        {
            // The cached lists are adopted rather than copied, so the cache object then refers to
            // the live point data. No rebuild is flagged, so the restored trail is drawn only
            // after the next AddPoint.
            m_movedPoint = cacheMeshData.CacheMovedPoint;
            m_movedUp = cacheMeshData.CacheMovedUp;
            m_movedDeltaDist = cacheMeshData.CacheMovedDeltaDist;

            m_count = m_movedPoint.Count;
            if (m_count > 0)
            {
                m_lastPos = m_movedPoint[m_movedPoint.Count - 1];
            }
        }

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        meshFilter.mesh = m_mesh;

        m_meshRenderer = GetComponent<MeshRenderer>();

        if (m_meshRenderer == null)
        {
            m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }
    }

    private void Update()
    {
        if (m_isNeedRefreshMesh)
        {
            m_isNeedRefreshMesh = false;
            Apply();
        }
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    private void Apply()
    {
        ClearMesh();

        m_vertices.Clear();
        m_uvs.Clear();
        m_trianglesInch.Clear();

        if (m_isSpeedup)
        {
            m_fxVertices.Clear();
            m_fxColors.Clear();
        }

        // 整个拖尾宽度，左右要均分的
        float width = m_maxWidth * 2;
        int j = 0;

        Color color;
        // 已累计的长度
        float partDist = 0;
        // 一进来，left right多出来的长度
        float offsetWidth = m_handler.OffsetWidth * width;
        // Example: maxWidth 0.5 gives width 1, so U equals distance and the texture repeats once
        // per trail width of length. With OffsetWidth 0.2, offsetWidth is 0.2 and the effect
        // ribbon's half width is 0.7.
        for (int i = 0; i < m_count; i++)
        {
            // 颜色数据-末尾向头部
            j = m_count - 1 - i;

            // 每个点沿展开方向左右各生成一个顶点，下标2 * i与2 * i + 1
            m_vertices.Add(m_movedPoint[i] - m_movedUp[i] * m_maxWidth);
            m_vertices.Add(m_movedPoint[i] + m_movedUp[i] * m_maxWidth);
            if (m_isSpeedup)
            {
                m_fxVertices.Add(m_movedPoint[i] - m_movedUp[i] * (m_maxWidth + offsetWidth));
                m_fxVertices.Add(m_movedPoint[i] + m_movedUp[i] * (m_maxWidth + offsetWidth));
            }

            // 宽度两边100%占满，长度按累计距离计算
            if (i == 0)
            {
                // UVs go on a stack whose ToList returns them in reverse. The pair pushed at step
                // i therefore lands on point j = m_count - 1 - i, with the left vertex getting V
                // 1, and each point's U is its distance from the newest point. Example: deltas 2
                // and 3 on three points with width 1 give U values 5, 3 and 0 from oldest to
                // newest.
                m_uvs.Push(new Vector2(0, 0));
                m_uvs.Push(new Vector2(0, 1));

                if (m_isSpeedup)
                {
                    color = m_handler.Gradient.Evaluate(0);
                    color.a = 0;
                    m_fxColors.Add(color);
                    m_fxColors.Add(color);
                }
            }
            else
            {
                // Segments are summed from the newest end. Using index j + 1 means the first entry
                // of m_movedDeltaDist is never read.
                partDist += m_movedDeltaDist[j + 1];

                // 向左边是U正方向，末尾
                m_uvs.Push(new Vector2(partDist / width, 0));
                m_uvs.Push(new Vector2(partDist / width, 1));

                if (m_isSpeedup)
                {
					// m_count is at least 2 here, so the divisor is never zero; a single point
					// only takes the i == 0 branch.
					color = m_handler.Gradient.Evaluate((float)i / (m_count - 1));

                    if (partDist <= m_handler.LeftRightCrossFade)
                    {
                        // Alpha ramps up over LeftRightCrossFade of accumulated length, and down
                        // again within that length of m_passDist. Example: a cross fade of 0.5 and
                        // partDist 0.25 give alpha 0.5.
                        color.a = Mathf.Min(partDist / (m_handler.LeftRightCrossFade), 1);
                    }
                    else if (partDist >= m_passDist - m_handler.LeftRightCrossFade)
                    {
                        color.a = Mathf.Min((m_passDist - partDist) / (m_handler.LeftRightCrossFade), 1);
                    }

                    m_fxColors.Add(color);
                    m_fxColors.Add(color);
                }
            }

            // 除最后一个点外，每个点与下一个点组成两个三角形
            if (i < m_count - 1)
            {
                // Points i and i + 1 form a quad from vertices 2i to 2i + 3. Fewer than two points
                // produce no triangles and an empty mesh.
                m_trianglesInch.Add(2 * i);
                m_trianglesInch.Add(2 * i + 1);
                m_trianglesInch.Add(2 * i + 2);
                m_trianglesInch.Add(2 * i + 3);
                m_trianglesInch.Add(2 * i + 2);
                m_trianglesInch.Add(2 * i + 1);
            }
        }

        // 提交网格数据
        OnFxVerticesOffset(m_vertices, m_uvs.ToList(), m_trianglesInch);
    }

    private void OnFxVerticesOffset(List<Vector3> vertices, List<Vector2> uv, List<int> trianglesInch)
    {
        m_mesh.SetVertices(vertices);
        m_mesh.SetUVs(0, uv);
        m_mesh.SetTriangles(trianglesInch, 0);

        if (m_isSpeedup)
        {
            // The effect ribbon reuses the main UVs and triangle indices, which fit because it
            // also has two vertices per point.
            m_handler.OnFxVerticesOffset(true, m_fxVertices, uv, trianglesInch, m_fxColors);
        }
        else
        {
            // With speedup off, the handler is told to hide its mesh.
            m_handler.OnFxVerticesOffset(false, null, null, null, null);
        }
    }

    private void ClearMesh()
    {
        m_mesh.Clear();
    }

    public CacheMeshData ClearAll()
    {
        CacheMeshData cacheMeshData = new CacheMeshData();
        // Copied before the clears below, which would otherwise empty the returned cache as well.
        cacheMeshData.CacheMovedPoint = new List<Vector3>(m_movedPoint);
        cacheMeshData.CacheMovedUp = new List<Vector3>(m_movedUp);
        cacheMeshData.CacheMovedDeltaDist = new List<float>(m_movedDeltaDist);
        
        ClearMesh();
        m_handler.ClearMesh();

        m_movedPoint.Clear();
        m_movedDeltaDist.Clear();
        m_movedUp.Clear();

        m_count = 0;
        // Reset so the next AddPoint is not rejected as a repeat of the old last point.
        m_lastPos = null;
        enabled = false;


        return cacheMeshData;
    }

    /// <summary>
    /// 添加新拖尾
    /// </summary>
    private void AddData(Vector3 point, Vector3 upDir, float deltaDist)
    {
        m_movedPoint.Add(point);
        m_movedUp.Add(upDir);
        m_movedDeltaDist.Add(deltaDist);
        m_isNeedRefreshMesh = true;
        ++m_count;
    }

    /// <summary>
    /// 添加新点，超过最大长度时裁剪尾部
    /// </summary>
    public void AddPoint(Vector3 point, Vector3 upDir, float deltaDist, float? maxDist, float maxWidth)
    {
        // The width is stored before the repeat check, so it changes even when the point is
        // ignored.
        m_maxWidth = maxWidth;

        // Vector3 equality is approximate, so a point that barely moved is dropped.
        if (m_lastPos != null && m_lastPos == point)
        {
            return;
        }
        m_lastPos = point;

        AddData(point, upDir, deltaDist);

        if (maxDist != null && m_count > 1)
        {
            m_deleteIndex = null;
            m_passDist = 0;

            Vector3 dir;
            Vector3 newPos;
            float deltaMove;
            float remainDist;

            for (int i = m_count - 2; i >= 0; i--)
            {
                // 从最新的点向尾部累计距离
                dir = m_movedPoint[i] - m_movedPoint[i + 1];
                deltaMove = m_movedDeltaDist[i + 1];
                m_passDist += deltaMove;

                // 累计距离超过最大距离时，裁剪该线段并记录需要删除的位置
                bool bigger = m_passDist > maxDist;
                if (bigger)
                {
                    // Example: with maxDist 5 and newest segments of 3 and 4, the total reaches 7,
                    // so remainDist is 4 - 2 = 2. Point i moves to 2 units from point i + 1 along
                    // the old segment, and that segment's stored length becomes 2.
                    remainDist = deltaMove - (m_passDist - maxDist.Value);
                    m_movedPoint[i] = m_movedPoint[i + 1] + remainDist * (dir / deltaMove);
                    m_movedDeltaDist[i + 1] = remainDist;
                    m_deleteIndex = i;
                }

                // The tail follows the walk. It ends at the clipped point or, if the limit is
                // never passed, at the oldest point.
                m_tailPos = m_movedPoint[i];

                if (bigger)
                {
                    break;
                }
            }

            // 删除超出长度的点
            if (m_deleteIndex != null)
            {
                // Drops the m_deleteIndex points in front of the clipped one, so the clipped point
                // becomes index 0. A value of 0 drops nothing but keeps the shortened segment.
                for (int i = 0; m_deleteIndex != null && i < m_deleteIndex; i++)
                {
                    m_movedDeltaDist.RemoveAt(0);
                    m_movedPoint.RemoveAt(0);
                    m_movedUp.RemoveAt(0);
                }
                m_count -= m_deleteIndex.Value;
            }
        }
        else
        {
            // 无长度限制时，尾部即当前点
            m_tailPos = point;
            // Skipping the first delta matches Apply and the trimming loop, neither of which reads
            // index 0.
            m_passDist = m_movedDeltaDist.Skip(1).Sum();
        }
    }

    public void SetSpeedup(bool isSpeedUp)
    {
        m_isSpeedup = isSpeedUp;
    }

    public Vector3 TailPos
    {
        get
        {
            return m_tailPos;
        }
    }

    public class CacheMeshData
    {
        public List<Vector3> CacheMovedPoint;
        public List<Vector3> CacheMovedUp;
        public List<float> CacheMovedDeltaDist;
    }

    public Mesh Mesh
    {
        get
        {
            return m_mesh;
        }
    }

    public bool Show
    {
        set { m_meshRenderer.enabled = value; }
    }

    /// <summary>
    /// 操作接口
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// 偏移的宽度
        /// </summary>
        float OffsetWidth { get; }

        /// <summary>
        /// 渐进式的过度色
        /// </summary>
        UnityEngine.Gradient Gradient { get; }

        /// <summary>
        /// 当额外的Mesh发生变化
        /// </summary>
        void OnFxVerticesOffset(bool isShow, List<Vector3> fxVertices, List<Vector2> uv, List<int> trianglesInch, List<Color> color);

        /// <summary>
        /// 清空mesh
        /// </summary>
        void ClearMesh();

        /// <summary>
        /// Length of trail over which the effect ribbon's alpha fades at each end; Apply also
        /// divides by it.
        /// </summary>
        float LeftRightCrossFade { get; }
    }

    /// <summary>
    /// 所有点集合
    /// </summary>
    private List<Vector3> m_movedPoint = new List<Vector3>();

    /// <summary>
    /// 各点的展开方向
    /// </summary>
    private List<Vector3> m_movedUp = new List<Vector3>();

    /// <summary>
    /// 每个点与前一个点之间的距离
    /// </summary>
    private List<float> m_movedDeltaDist = new List<float>();

    private Mesh m_mesh;

    /// <summary>
    /// 所有偏移坐标
    /// </summary>
    private List<Vector3> m_vertices = new List<Vector3>();

    /// <summary>
    /// UV栈
    /// </summary>
    private Stack<Vector2> m_uvs = new Stack<Vector2>();

    /// <summary>
    /// 三角形索引
    /// </summary>
    private List<int> m_trianglesInch = new List<int>();

    /// <summary>
    /// 最大宽度拉出来的范围
    /// </summary>
    private float m_maxWidth;

    /// <summary>
    /// 拖尾数量
    /// </summary>
    private int m_count;

    /// <summary>
    /// 上次添加的点
    /// </summary>
    private Vector3? m_lastPos;

    /// <summary>
    /// 超出最大长度时需要删除的点的数量
    /// </summary>
    private int? m_deleteIndex;

    /// <summary>
    /// 从最新点向尾部累计的长度
    /// </summary>
    private float m_passDist;

    /// <summary>
    /// 拖尾末端位置
    /// </summary>
    private Vector3 m_tailPos;

    /// <summary>
    /// Set by AddData and cleared by Update, so several points added in one frame cause a single
    /// rebuild.
    /// </summary>
    private bool m_isNeedRefreshMesh = false;

    private IHandler m_handler;

    /// <summary>
    /// Set by SetSpeedup and read at the next rebuild, so the effect ribbon appears or hides only
    /// when the mesh is rebuilt.
    /// </summary>
    private bool m_isSpeedup;

    private List<Vector3> m_fxVertices = new List<Vector3>();
    private List<Color> m_fxColors = new List<Color>();
    private MeshRenderer m_meshRenderer;
}
