/*
 * Builds and draws a flat ribbon mesh along a list of waypoints held at the axe's height, and
 * InstallIntoAxe hands that list to an axe. StartNewPath shows the path and adds its opening
 * points, and AddPoint appends points while a length budget lasts. Each Update drains that budget
 * over time, trims the start as the player walks onto it, and pushes the vertex, UV and triangle
 * arrays into one of two meshes. The meshes alternate each frame: the one filled this frame is
 * shown from the next frame while the other is refilled. HidePath resets the drawing and the
 * waypoints for the next path.
 */
using UnityEngine;
using System.Collections.Generic;

public class AxePath : MonoBehaviour
{
  /// <summary>
  /// Selects the mesh that CopyDataToMesh writes; SwapMeshes puts that mesh on the filter before
  /// flipping, so the mesh filled this frame is displayed from the next frame.
  /// </summary>
  private int _MeshIndex = 0;
  private Mesh[] _Meshes = new Mesh[2];
  private float _LengthReducedPerSecond;
  private float _AxeHeight;

  public List<Vector3> _WayPoints = new List<Vector3>();
  /// <summary>
  /// These are starting capacities for the shared arrays, and each one doubles when a new waypoint
  /// would run past it. For example, the 35th waypoint writes triangles from slot 198, and because
  /// 198 + 6 &gt;= 201 the array grows to 402.
  /// </summary>
  private int _MaxVertexCount = 100;
  private int _MaxTriangleCount = 201;
  private MeshRenderer _MeshRenderer;
  private Player _Player;
  private Material _Material;
  private Vector3[] _Vertices;
  private int[] _Triangles;
  private Vector2[] _UVs;
  /// <summary>
  /// Running v texture coordinate: the summed horizontal length of every segment after the first,
  /// so the texture stays in step with distance along the path.
  /// </summary>
  private float _EndV;
  [SerializeField]
  private GameObject _Tip;
  private ParticleSystem _TipSystem;
  [SerializeField]
  private float _MinDistBetweenWayPoints = 0.2f;
  [SerializeField]
  private float _HalfWidth = 0.1f;
  
  /// <summary>
  /// Both the waypoint segments and the per-second drain spend this; once it reaches zero AddPoint
  /// does nothing.
  /// </summary>
  public float RemainingLengthAllowed { get; private set; }

  public bool HasPoints {
    get; private set;
  }

  private Mesh _Mesh { get { return _Meshes[_MeshIndex]; } }

  [SerializeField]
  private float _PacManRadius = 1.5f;

  [SerializeField]
  private float _PacManAngle = 20.0f;

  /// <summary>
  /// Cosine of _PacManAngle, set in Start; a waypoint counts as in front of the player when its dot
  /// product with the player's forward exceeds this, e.g. 20 degrees gives about 0.94.
  /// </summary>
  private float _PacManCos;

  public Quaternion ThrowRotation { get; private set; }
  
  /// <summary>
  /// _IsMeshDataDirty marks changes not yet sent; _IsOtherMeshDirty keeps them pending one more
  /// frame so the second mesh gets them too.
  /// </summary>
  private bool _IsMeshDataDirty;
  private bool _IsOtherMeshDirty;

  /// <summary>
  /// Shows the mesh filled last, then flips the index so CopyDataToMesh writes the one now hidden.
  /// </summary>
  private void SwapMeshes() {
    GetComponent<MeshFilter>().mesh = _Mesh;
    _MeshIndex = _MeshIndex == 0 ? 1 : 0;
  }

  /// <summary>
  /// Both meshes start from the same freshly allocated arrays, so either can be shown before any
  /// path exists; the renderer stays off until StartNewPath.
  /// </summary>
  private void Start() {
    _Meshes[0] = new Mesh();
    _Meshes[0].MarkDynamic();
    _Meshes[1] = new Mesh();
    _Meshes[1].MarkDynamic();
    _MeshRenderer = GetComponent<MeshRenderer>();
    _MeshRenderer.enabled = false;
    // Reading renderer.material gives this renderer its own material instance, so AlterPathColor
    // tints only this path.
    _Material = _MeshRenderer.material;
    GetComponent<MeshFilter>().mesh = _Mesh;
    
    _Vertices  = new Vector3[_MaxVertexCount];
    _UVs       = new Vector2[_MaxVertexCount];
    _Triangles = new int   [_MaxTriangleCount];
    
    _Meshes[0].Clear();
    _Meshes[0].vertices  = _Vertices;
    _Meshes[0].triangles = _Triangles;
    
    _Meshes[1].Clear();
    _Meshes[1].vertices  = _Vertices;
    _Meshes[1].triangles = _Triangles;

    _TipSystem = _Tip.GetComponent<ParticleSystem>();
    _Tip.SetActive(false);

    _PacManCos = Mathf.Cos(_PacManAngle * Mathf.PI / 180.0f);
  }

  /// <summary>
  /// Rebuilds vertices 0 to 3 as a rectangle _HalfWidth either side of the first segment, flattened
  /// to the horizontal plane. The v coordinate ends at inDesiredEndV and starts the segment's
  /// length earlier, which lets PacManPath keep the texture continuous after removing a point.
  /// </summary>
  private void UpdateFirstSegmentVertices(float inDesiredEndV) {
    Vector3 waypoint2 = _WayPoints[1];
    Vector3 firstWayPoint = _WayPoints[0];
    Vector3 diff = waypoint2 - firstWayPoint;
    diff.y = 0;
    float len = diff.magnitude;
    // Crossing the horizontal direction with up gives the horizontal perpendicular; for a segment
    // heading +z it points toward -x, which becomes the + edge with u = 0.
    Vector3 sideways = Vector3.Cross(diff, Vector3.up);
    sideways = sideways.normalized * _HalfWidth;
    _Vertices[0] = firstWayPoint + sideways; _UVs[0] = new Vector2(0, inDesiredEndV - len);
    _Vertices[1] = firstWayPoint - sideways; _UVs[1]= new Vector2(1, inDesiredEndV - len);
    _Vertices[2] = waypoint2 + sideways;     _UVs[2] = new Vector2(0, inDesiredEndV);
    _Vertices[3] = waypoint2 - sideways;     _UVs[3] = new Vector2(1, inDesiredEndV);
    // The bounds are a fixed, wide, flat box around the first waypoint rather than a box fitted to
    // the vertices.
    _Mesh.bounds = new Bounds(_WayPoints[0], new Vector3(100, 0, 100));
  }
  
  /// <summary>
  /// Waypoint k owns vertices 2k and 2k+1, and the segment ending at waypoint k owns triangle slots
  /// (k-1)*6 to (k-1)*6+5; this method writes that data for the newest waypoint and marks it dirty.
  /// </summary>
  private void UpdateMeshFromNewWayPoint() {
    int count = _WayPoints.Count;
    // With two points the first quad is built from scratch and v restarts at zero, so a new path
    // does not inherit the previous path's v.
    if (count == 2) {
      _EndV = 0;
      UpdateFirstSegmentVertices(_EndV);
      _Triangles[0] = 0;
      _Triangles[1] = 2;
      _Triangles[2] = 1;
      _Triangles[3] = 1;
      _Triangles[4] = 2;
      _Triangles[5] = 3;
    }
    else if (count > 2) {
      Vector3 lastPointPointAdded = _WayPoints[count - 1];
      Vector3 secondToLastPointAdded = _WayPoints[count - 2];
      Vector3 nextToLast = _WayPoints[count - 3];
      Vector3 diff = lastPointPointAdded - secondToLastPointAdded;
      Vector3 invdiff = secondToLastPointAdded - lastPointPointAdded;
      Vector3 prevDiff = lastPointPointAdded - nextToLast;
      prevDiff.y = 0;
      diff.y = 0;
      invdiff.y = 0;
      float length = diff.magnitude;
      _EndV += length;
      // The previous waypoint's edge vertices are recomputed from the direction between its
      // neighbours, so the join bends halfway between the two segments instead of following either
      // segment's edge.
      Vector3 sideways = Vector3.Cross(prevDiff, Vector3.up);
      sideways = sideways.normalized * _HalfWidth;
      Vector3 eSideway = Vector3.Cross(diff, Vector3.up);
      eSideway = eSideway.normalized * _HalfWidth;
      
      // For example, the third waypoint (count 3) writes vertices 2 and 3 for the previous point,
      // vertices 4 and 5 for itself, and triangle slots 6 to 11.
      int vertexIndex = (count - 1) * 2;
      if (vertexIndex + 1 >= _MaxVertexCount) {
        _MaxVertexCount *= 2;
        System.Array.Resize(ref _Vertices, _MaxVertexCount);
        System.Array.Resize(ref _UVs, _MaxVertexCount);
      }

      _Vertices[vertexIndex - 2] = secondToLastPointAdded + sideways;
      _Vertices[vertexIndex - 1] = secondToLastPointAdded - sideways;
      _Vertices[vertexIndex] = lastPointPointAdded + eSideway;
      _UVs[vertexIndex] = new Vector2(0, _EndV);
      _Vertices[vertexIndex + 1] = lastPointPointAdded - eSideway;
      _UVs[vertexIndex + 1] = new Vector2(1, _EndV);
      
      int triIndex = (count - 2) * 6;
      if (triIndex + 6 >= _MaxTriangleCount) {
        _MaxTriangleCount *= 2;
        System.Array.Resize(ref _Triangles, _MaxTriangleCount);
      }

      // Two triangles, (previous left, new left, previous right) and (previous right, new left,
      // new right), fill the quad; with Unity's clockwise front faces this winding faces upward.
      _Triangles[triIndex++] = vertexIndex - 2;
      _Triangles[triIndex++] = vertexIndex;
      _Triangles[triIndex++] = vertexIndex - 1;

      _Triangles[triIndex++] = vertexIndex - 1;
      _Triangles[triIndex++] = vertexIndex;
      _Triangles[triIndex++] = vertexIndex + 1;
    }
    _IsMeshDataDirty = true;
  }

  /// <summary>
  /// Writes only when the data changed this frame or the frame before. After a change this runs on
  /// two consecutive frames, once into each mesh, because _IsOtherMeshDirty carries the flag over.
  /// </summary>
  private void CopyDataToMesh() {
    if (_IsMeshDataDirty || _IsOtherMeshDirty) {
      _Mesh.vertices  = _Vertices;
      _Mesh.uv        = _UVs;
      _Mesh.triangles = _Triangles;
      _IsOtherMeshDirty = _IsMeshDataDirty;
      _IsMeshDataDirty = false;
    }
  }
  
  public void InitForPlayer(Player inPlayer) {
    _Player = inPlayer;
  }
  
  /// <summary>
  /// Scales only the remaining allowance, not the length already drawn.
  /// </summary>
  public void ImbueDistance(float inDistanceMultiplier) {
    RemainingLengthAllowed *= inDistanceMultiplier;
  }
  
  public void AlterPathColor(Color inColor) {
    _Material.color = inColor;
  }
  
  /// <summary>
  /// The budget is set before any AddPoint call because AddPoint ignores points while it is zero.
  /// Unless the style is SpawnAxeAtStartOfPath, the player's position becomes waypoint 0 and the
  /// requested start point follows it.
  /// </summary>
  public void StartNewPath(Vector3 inWorldSpaceStartPos, float inMaxLength, float inLengthReducedPerSecond, float inAxeHeight) {
    _MeshRenderer.enabled = true;
    _Tip.SetActive(true);
    RemainingLengthAllowed = inMaxLength;
    HasPoints = false;
    _LengthReducedPerSecond = inLengthReducedPerSecond;
    _AxeHeight = inAxeHeight;
    if (PersistentPlayerData.Instance.MovementCompensationStyle != MovementCompensationStyle.SpawnAxeAtStartOfPath) {
      AddPoint(_Player.transform.position);
    }
    AddPoint(inWorldSpaceStartPos);
  }
  
  private void UpdateThrowDirectionFromFirstPoint(Vector3 inFirstPoint) {
    Vector3 playerPos = _Player.transform.position;
    Vector3 firstWayPoint = inFirstPoint - playerPos;
    firstWayPoint.y = 0;
    ThrowRotation = Quaternion.LookRotation(firstWayPoint);
  }
  
  /// <summary>
  /// Incoming points are moved to the axe's height. Points nearer than _MinDistBetweenWayPoints to
  /// the last waypoint are dropped, and a segment longer than the remaining length is cut short
  /// where the budget runs out.
  /// </summary>
  public void AddPoint(Vector3 inWorldSpacePoint) {
    if (RemainingLengthAllowed > 0) {
      Vector3 pointWithAxesHeight = inWorldSpacePoint;
      float worldSpaceHeight = pointWithAxesHeight.y;
      pointWithAxesHeight.y = _AxeHeight;
      
      if (PersistentPlayerData.Instance.MovementCompensationStyle != MovementCompensationStyle.SpawnAxeAtStartOfPath) {
        // While the path is only the player plus one point, a new point that passes
        // IsWorldSpacePointWithinThrowThreshold moves the second point instead of being appended.
        // Waypoint 0 follows the player, and no length is spent.
        if (_WayPoints.Count == 2 && _Player.IsWorldSpacePointWithinThrowThreshold(inWorldSpacePoint)) {
          _WayPoints[1] = pointWithAxesHeight;
          Vector3 playerPos = _Player.transform.position;
          playerPos.y = _AxeHeight;
          _WayPoints[0] = playerPos;
          _Tip.transform.position = pointWithAxesHeight;

          UpdateMeshFromNewWayPoint();
          return;
        }
      }

      // The very first point spends no length and leaves HasPoints unchanged, since there is no
      // segment yet.
      if (_WayPoints.Count > 0) {
        Vector3 lastPointAdded = _WayPoints[_WayPoints.Count - 1];
        float sqDistFromLastPointAdded = (pointWithAxesHeight - lastPointAdded).sqrMagnitude;
        
        if (sqDistFromLastPointAdded < _MinDistBetweenWayPoints * _MinDistBetweenWayPoints) {
          return;
        }

        HasPoints = true;
        
        float distFromLastPointAdded = Mathf.Sqrt(sqDistFromLastPointAdded);

        // For example, with 0.5 left and a point 2 away, the point is placed a quarter of the way
        // there and the budget drops to 0.
        if (distFromLastPointAdded > RemainingLengthAllowed) {
          float lerpValue = RemainingLengthAllowed / distFromLastPointAdded;
          pointWithAxesHeight = Vector3.Lerp(lastPointAdded, pointWithAxesHeight, lerpValue);
          inWorldSpacePoint = pointWithAxesHeight;
          inWorldSpacePoint.y = worldSpaceHeight;
          RemainingLengthAllowed = 0;
        }
        else {
          RemainingLengthAllowed -= distFromLastPointAdded;
        }
      }
      _Tip.transform.position = pointWithAxesHeight;
      _WayPoints.Add(pointWithAxesHeight);

      UpdateMeshFromNewWayPoint();
    }
  }
  
  /// <summary>
  /// Zeroing the triangle array makes every leftover triangle use vertex 0 three times and so draw
  /// nothing, which keeps segments of an old path from reappearing under a shorter new one.
  /// </summary>
  public void HidePath() {
    _MeshRenderer.enabled = false;
    _Meshes[0].Clear();
    _Meshes[1].Clear();
    System.Array.Clear(_Triangles, 0, _Triangles.Length);
    _Tip.SetActive(false);
    _TipSystem.Clear();
    _WayPoints.Clear();
  }
  
  /// <summary>
  /// With SpawnAxeAtStartOfPath the axe is also detached from its parent.
  /// </summary>
  public void InstallIntoAxe(Axe inAxe) {
    inAxe.SetWayPoints(_WayPoints);
    if (PersistentPlayerData.Instance.MovementCompensationStyle == MovementCompensationStyle.SpawnAxeAtStartOfPath) {
      inAxe.transform.parent = null;
    }
  }
  
  /// <summary>
  /// Every vertex slot shifts, including slots beyond the current path, so the arrays stay in step
  /// with the moved waypoints.
  /// </summary>
  public void OffsetPath (Vector3 inOffset) {
    for (int i = 0, count = _WayPoints.Count; i < count; i++) {
      _WayPoints[i] += inOffset;
    }
    for (int i = 0, count = _Vertices.Length; i < count; i++) {
      _Vertices[i] += inOffset;
    }
    // Writes to the current mesh now and marks the data dirty so both meshes pick up the moved
    // vertices.
    _Mesh.vertices = _Vertices;
    _IsMeshDataDirty = true;
  }

  /// <summary>
  /// Runs when waypoint 1 is within _PacManRadius of the player and inside _PacManAngle of the
  /// player's facing. That waypoint is then removed and waypoint 0 moves to the player. The budget
  /// gains the two old opening segments and loses the new first segment.
  /// </summary>
  private void PacManPath() {
    if (_WayPoints.Count > 2) {
      Transform playerTransform = _Player.transform;
      Vector3 playerPos = playerTransform.position;
      playerPos.y = _AxeHeight;

      Vector3 pos2 = _WayPoints[1];
      Vector3 diff = pos2 - playerPos;
      float sqMagnitude = diff.sqrMagnitude;

      if (sqMagnitude < _PacManRadius * _PacManRadius) {
        float dotProduct = Vector3.Dot(diff.normalized, playerTransform.forward);
        if (dotProduct > _PacManCos) {
          RemainingLengthAllowed += Vector3.Magnitude(_WayPoints[1] - _WayPoints[0]);
          RemainingLengthAllowed += Vector3.Magnitude(_WayPoints[2] - _WayPoints[1]);

          // The path now has one segment fewer, so the last segment's six triangle slots are set
          // to 0, which draws nothing.
          int triangleIndex = (_WayPoints.Count - 2) * 6;
          _Triangles[triangleIndex++] = 0;
          _Triangles[triangleIndex++] = 0;
          _Triangles[triangleIndex++] = 0;

          _Triangles[triangleIndex++] = 0;
          _Triangles[triangleIndex++] = 0;
          _Triangles[triangleIndex++] = 0;

          _WayPoints.RemoveAt(1);
          _WayPoints[0] = playerPos;
          RemainingLengthAllowed -= Vector3.Magnitude(_WayPoints[0] - _WayPoints[1]);
          // _UVs[4] holds the v of the old waypoint 2, which is now waypoint 1, so the rebuilt
          // first quad ends where the next segment's texture begins.
          UpdateFirstSegmentVertices(_UVs[4].y);

          // Shifts the vertices and UVs of old waypoint 3 onward down two slots, so the remaining
          // triangle indices still point at the right places. For example, 5 waypoints become 4
          // and slots 6 to 9 move to 4 to 7.
          System.Array.Copy(_Vertices, 6, _Vertices, 4, _WayPoints.Count * 2 - 4);
          System.Array.Copy(_UVs, 6, _UVs, 4, _WayPoints.Count * 2 - 4);
          _IsMeshDataDirty = true;
        }
      }
    }
  }

  /// <summary>
  /// PacManPath runs before the drain and before the mesh copy, so a point removed this frame is
  /// sent this frame.
  /// </summary>
  private void Update() {
    PacManPath();
    if (RemainingLengthAllowed > 0 && _LengthReducedPerSecond > 0) {
      RemainingLengthAllowed = Mathf.Max(RemainingLengthAllowed - (_LengthReducedPerSecond * Time.deltaTime), 0);
      // When the drain empties the budget, the tip and its particles are hidden.
      if (RemainingLengthAllowed <= 0) {
        _Tip.SetActive(false);
        _TipSystem.Clear();
      }
    }
    // Until the path has two segments, the tip sits on the player.
    if (_WayPoints.Count < 3) {
      _Tip.transform.position = _Player.transform.position;
    }
    // The swap must come before the copy so the write goes into the mesh that is not on screen.
    SwapMeshes();
    CopyDataToMesh();
  }
}
