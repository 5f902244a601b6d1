/*
 * Represents one lane as a polyline of Point children named Point_0, Point_1 and so on, and
 * answers geometric queries along it. UpdatePoint rebuilds the Points array from those names, and
 * PrecalculatePathData turns it into a linked chain: each point faces the next, stores the length
 * of the segment that ends at it, and TotalLength sums them. The queries for nearest point,
 * projected length and point at a distance read that cached data, so it has to be rebuilt after
 * points move or change; the editing methods, Awake, the child-change callback and edit-mode
 * drawing do so. Gizmos draw the path, the link into the next lane and left/right lane-change
 * pairs.
 */
using UnityEngine;
using Base;

[ExecuteInEditMode]
public class Lane : MonoBehaviour
{
	public Roadway ParentRoadway;
	/// <summary>
	/// Half-width used by HowFarOutsideLane: a point counts as inside when its distance to the
	/// nearest path point is below this value.
	/// </summary>
	public float Radius = 1.75f;
	/// <summary>
	/// Sum of all segment lengths, set by PrecalculatePathData; GetPoint returns the last point for
	/// any length at or beyond it.
	/// </summary>
	public float TotalLength;
	/// <summary>
	/// Rebuilt from the children by UpdatePoint in name order from Point_0 upward; most methods
	/// assume at least two entries.
	/// </summary>
	public Point[] Points;
	/// <summary>
	/// When set, DrawGizmos rebuilds Points on every draw and also draws the left/right lane-change
	/// pairs.
	/// </summary>
	public bool EditMode;

	private Transform _transform;
	/// <summary>
	/// Spacing along a segment between lane-change samples in DrawGizmos; only every second sample
	/// is drawn.
	/// </summary>
	private float _changeLaneMapInterval = 0.5f;
	/// <summary>
	/// Cleared by the add/delete methods while they rename and reorder children themselves, so
	/// OnTransformChildrenChanged does not reorder and rename in the middle of an edit.
	/// </summary>
	private bool _checkTransformChildrenChanged = true;

	//车道前连接车道
	public Lane LastLane
	{
		get
		{
			// The previous lane is found through the first point's LastPt, which
			// PrecalculatePathData leaves untouched.
			Point p = Points[0].LastPt;
			return p != null ? p.ParentLane : null;
		}
		set
		{
			// Links one way only: this lane's first point now refers to the other lane's last
			// point, but that point's NextPt is not set.
			Points[0].LastPt = value.Points[value.Points.Length - 1];
		}
	}

	//车道后连接车道
	public Lane NextLane
	{
		get
		{
			Point p = Points[Points.Length - 1].NextPt;
			return p != null ? p.ParentLane : null;
		}
		set
		{
			// Links one way only: the other lane's first point keeps its own LastPt.
			Points[Points.Length - 1].NextPt = value.Points[0];
		}
	}

	public void Init()
	{
		// Rebuilds Points and all derived segment data from the current children.
		UpdatePoint();
	}

	/// <summary>
	/// 获得距离targetPoint最近的path节点数据
	/// </summary>
	public LanePoint GetNearestPoint(Vector3 targetPoint, out int segmentIndex, out float segmentProjectiveLength)
	{
		LanePoint nearestpoint = new LanePoint();
		float nearestSqrDist = float.MaxValue;
		segmentIndex = -1;
		segmentProjectiveLength = -1;
		// Tests every segment from i-1 to i; a strictly smaller squared distance is needed to
		// replace the best, so on a tie the earlier segment wins. With fewer than two points the
		// loop never runs and the outputs stay -1 with a default LanePoint.
		for (int i = 1; i < Points.Length; i++)
		{
			float sqrDist = 0.0f;
			float len = 0.0f;

			LanePoint npd = GetSegmentNearestPoint(targetPoint, i - 1, i, ref sqrDist, ref len);

			if (sqrDist >= nearestSqrDist)
				continue;

			nearestSqrDist = sqrDist;
			nearestpoint = npd;
			segmentIndex = i - 1;
			// Length along this segment only, measured from Points[i-1], not from the lane start.
			segmentProjectiveLength = len;
		}

		return nearestpoint;
	}

	/// <summary>
	/// 获得targetPoint投射到path上后到起始点的距离
	/// </summary>
	public float GetProjectiveLength(Vector3 targetPoint)
	{
		if (Points.Length < 2)
			return 0;

		float nearestSqrDist = float.MaxValue;
		float curProjectiveLength = 0;
		float nearestProjectiveLength = 0;
		// curProjectiveLength is the distance from the start to Points[i-1]. Example: segment
		// lengths 5 and 6 with the target nearest the second segment 2 units along it give 5 + 2 =
		// 7.
		for (int i = 1; i < Points.Length; i++)
		{
			float projectivelen = 0.0f;
			float pathLength = Points[i].SegmentLength;
			float sqrDist = 0.0f;
			GetSegmentNearestPoint(targetPoint, i - 1, i, ref sqrDist, ref projectivelen);

			if (sqrDist < nearestSqrDist)
			{
				nearestSqrDist = sqrDist;
				nearestProjectiveLength = curProjectiveLength + projectivelen;
			}
			curProjectiveLength += pathLength;
		}

		return nearestProjectiveLength;
	}

	/// <summary>
	/// 返回path上最近的两个路径点的索引与相对线段长度的距离，当为正时向前，反之向后
	/// </summary>
	public LanePoint GetPointFromIndex(int segmentIndex, float relativeLength)
	{
		// segmentIndex names a point; a positive relativeLength walks forward from it and a
		// negative one backward, crossing points as needed. Indices out of range snap to the first
		// or last point before any walking.
		if (Points == null || Points.Length <= 0)
		{
			return new LanePoint();
		}

		LanePoint np = new LanePoint { Position = Vector3.zero, Direction = Vector3.forward };

		//是否索引超过了长度
		if (segmentIndex >= Points.Length - 1)
		{
			np.Position = Points[Points.Length - 1].Transform.position;
			np.Direction = Points[Points.Length - 1].Transform.forward;
			np.Rotation = Points[Points.Length - 1].Transform.rotation;
			return np;
		}
		//是否索引小于0
		else if (segmentIndex < 0)
		{
			np.Position = Points[0].Transform.position;
			np.Direction = Points[0].Transform.forward;
			np.Rotation = Points[0].Transform.rotation;
			return np;
		}

		//快捷计算，相对线段长度为0时只用返回索引点即可
		if (Mathf.Approximately(relativeLength, 0))
		{
			np.Position = Points[segmentIndex].Transform.position;
			np.Direction = Points[segmentIndex].Transform.forward;
			np.Rotation = Points[segmentIndex].Transform.rotation;
			return np;
		}

		//计算点的坐标
		float remainLen = relativeLength;
		//当相对长度小于0时向后查找
		if (relativeLength < 0)
		{
			// Walking back, the segment ending at Points[i] starts at Points[i-1]. Example:
			// lengths 0, 5, 6 with index 2 and relativeLength -2 give proportion (6 - 2) / 6
			// between Points[1] and Points[2].
			for (int i = segmentIndex; i >= 0; i--)
			{
				//当当前线段长度小于剩余长度时进入下一个线段
				if (Points[i].SegmentLength < -remainLen)
				{
					remainLen += Points[i].SegmentLength;
				}
				else
				{
					//比例，剩余长度的负值除以当前线段的长度得到一个比值（正值）
					float proportion = (Points[i].SegmentLength + remainLen) / Points[i].SegmentLength;
					np.Position = Vector3.Lerp(Points[i - 1].Transform.position, Points[i].Transform.position, proportion);
					np.Direction = Vector3.Slerp(Points[i - 1].Transform.forward, Points[i].Transform.forward, proportion);
					np.Rotation = Quaternion.Lerp(Points[i - 1].Transform.rotation, Points[i].Transform.rotation, proportion);
					break;
				}
			}
		}
		else
		{
			// The segment from Points[i] to Points[i+1] has its length stored on Points[i+1].
			// Example: lengths 0, 5, 6 with index 0 and relativeLength 7 use up 5 on the first
			// segment, leaving 2, then proportion 2/6 on the second. If relativeLength exceeds
			// what remains of the lane, no break happens and np keeps its initial values.
			for (int i = segmentIndex; i < Points.Length - 1 ; i++)
			{
				//当当前线段长度小于剩余长度时进入下一个线段
				if (Points[i + 1].SegmentLength < remainLen)
				{
					remainLen -= Points[i + 1].SegmentLength;
				}
				else
				{
					//比例，剩余长度除以当前线段的长度得到一个比值（当前比值）
					float proportion = remainLen / Points[i + 1].SegmentLength;
					np.Position = Vector3.Lerp(Points[i].Transform.position, Points[i + 1].Transform.position, proportion);
					np.Direction = Vector3.Slerp(Points[i].Transform.forward, Points[i + 1].Transform.forward, proportion);
					np.Rotation = Quaternion.Lerp(Points[i].Transform.rotation, Points[i + 1].Transform.rotation, proportion);
					break;
				}
			}
		}

		return np;
	}

	/// <summary>
	/// length为到起点的长度
	/// </summary>
	public LanePoint GetPoint(float length)
	{
		if (Points == null || Points.Length <= 0)
		{
			return new LanePoint();
		}

		LanePoint np = new LanePoint { Position = Vector3.zero, Direction = Vector3.forward };

		// Lengths below zero give the first point and lengths at or beyond TotalLength give the
		// last, so the clamp depends on TotalLength being current.
		float remainLen = length;
		if (length < 0)
		{
			np.Position = Points[0].Transform.position;
			np.Direction = Points[0].Transform.forward;
			np.Rotation = Points[0].Transform.rotation;
			return np;
		}
		else if (length >= TotalLength)
		{
			np.Position = Points[Points.Length - 1].Transform.position;
			np.Direction = Points[Points.Length - 1].Transform.forward;
			np.Rotation = Points[Points.Length - 1].Transform.rotation;
			return np;
		}

		// Subtracts whole segments until the remainder fits. Example: lengths 0, 5, 6 and length 7
		// skip the first segment, leaving 2, then interpolate 2/6 of the way from Points[1] to
		// Points[2].
		for (int i = 1; i < Points.Length; i++)
		{
			//线段的长度
			float pathLength = Points[i].SegmentLength;
			//当当前线段长度小于剩余长度时进入下一个线段
			if (pathLength < remainLen)
			{
				remainLen -= pathLength;
			}
			else
			{
				float proportion = remainLen / pathLength;//比例
				np.Position = Vector3.Lerp(Points[i - 1].Transform.position, Points[i].Transform.position, proportion);
				np.Direction = Vector3.Slerp(Points[i - 1].Transform.forward, Points[i].Transform.forward, proportion);
				np.Rotation = Quaternion.Slerp(Points[i - 1].Transform.rotation, Points[i].Transform.rotation, proportion);
				break;
			}
		}

		return np;
	}

	/// <summary>
	/// 判断当前点是否在此Lane上
	/// </summary>
	public bool IsInsideLane(Vector3 targetPoint)
	{
		//HowFarOutsideLane小于0时在车道内
		return HowFarOutsideLane(targetPoint) < 0 ;
	}

	/// <summary>
	/// 当前点超出车道的距离
	/// </summary>
	public float HowFarOutsideLane(Vector3 targetPoint)
	{
		// Example: a target 1 unit from its nearest path point with Radius 1.75 gives -0.75, so
		// IsInsideLane returns true; the out values are not used.
		int segmentIndex = 0;
		float segmentProjectiveLength = 0;
		//获得相应位置最近的点
		LanePoint np = GetNearestPoint(targetPoint, out segmentIndex, out segmentProjectiveLength);

		//获得当前点到最近点的距离并且减去车道半径
		float dist = (np.Position - targetPoint).magnitude - Radius;

		return dist;
	}

	/// <summary>
	/// 在最后一个节点后添加点
	/// </summary>
	/// <param name="dist">上一个节点与新节点的距离</param>
	public void AddForwardPoint(float dist = 5f)
	{
		if (_transform == null)
		{
			_transform = transform;
		}

		// Keeps the child-change callback from reordering children while the new point is created
		// and linked.
		_checkTransformChildrenChanged = false;

		// Needs at least two points: the new point continues the direction of the last segment.
		Point lastPt = Points[Points.Length - 2];
		Point pointPt = Points[Points.Length - 1];

		// Named with the next free index so UpdatePoint, which looks points up by name, finds it
		// as the new last point.
		Transform transform2D = Utility.CreateGameObject(_transform, "Point_" + Points.Length).transform;
		// Example: last two points at world (0,0,0) and (0,0,5) with dist 5 place the new point at
		// (0,0,10).
		transform2D.position = pointPt.transform.position + ((pointPt.transform.position - lastPt.transform.position).normalized * dist);
		Point pt = transform2D.gameObject.AddComponent<Point>();

		// Moves any link into a following lane from the old end point onto the new end point;
		// UpdatePoint then points the old end at the new one.
		if (pointPt.NextPt != null)
		{
			pt.NextPt = pointPt.NextPt;
		}

		pt.LastPt = pointPt;
		pointPt.NextPt = pt;

		UpdatePoint();
		_checkTransformChildrenChanged = true;
	}

	public void DeleteForwardPoint()
	{
		if (_transform == null)
		{
			_transform = transform;
		}

		// Keeps at least two points, as PrecalculatePathData and the path queries need a segment.
		if (_transform.childCount <= 2)
		{
			return;
		}

		_checkTransformChildrenChanged = false;

		// Carries over any link into a following lane to the point that becomes the end.
		Points[Points.Length - 2].NextPt = Points[Points.Length - 1].NextPt;
		// The last point is found by name, so children must already be named Point_0 to
		// Point_{count-1}.
		DestroyImmediate(_transform.Find("Point_" + (_transform.childCount - 1)).gameObject);

		UpdatePoint();
		_checkTransformChildrenChanged = true;
	}

	public void AddBackwardPoint(float dist = 5f)
	{
		if (_transform == null)
		{
			_transform = transform;
		}

		_checkTransformChildrenChanged = false;

		Point nextPt = Points[1];
		Point pointPt = Points[0];

		// Renames from the highest index down so each new name is already free when assigned and
		// Find never meets a name that was just given out.
		for (int i = _transform.childCount - 1; i >= 0; i--)
		{
			Transform pt = _transform.Find("Point_" + i);
			if (pt != null)
			{
				pt.name = "Point_" + (i + 1);
			}
		}

		Transform transform2D = Utility.CreateGameObject(_transform, "Point_0").transform;
		// Places the new start dist units before the old start, continuing the first segment
		// backwards.
		transform2D.position = pointPt.transform.position + ((pointPt.transform.position - nextPt.transform.position).normalized * dist);
		// Carries over any link from a preceding lane before the new point becomes the start.
		transform2D.gameObject.AddComponent<Point>().LastPt = pointPt.LastPt;

		// Moves the new Point_0 to sibling index 0 and the rest after it, so sibling order matches
		// name order, which OnTransformChildrenChanged renames by.
		for (int i = 0; i < _transform.childCount; i++)
		{
			Transform pt = _transform.Find("Point_" + i);
			if (pt != null)
			{
				pt.SetSiblingIndex(i);
			}
		}

		UpdatePoint();
		_checkTransformChildrenChanged = true;
	}

	public void DeleteBackwardPoint()
	{
		if (_transform == null)
		{
			_transform = transform;
		}

		// Keeps at least two points, as DeleteForwardPoint does.
		if (_transform.childCount <= 2)
		{
			return;
		}

		_checkTransformChildrenChanged = false;

		// Carries over any link from a preceding lane to the point that becomes the start.
		Points[1].LastPt = Points[0].LastPt;
		// After Point_0 is destroyed, every remaining name shifts down by one in ascending order;
		// each target name has just been freed.
		DestroyImmediate(_transform.Find("Point_0").gameObject);

		for (int i = 0; i < _transform.childCount; i++)
		{
			Transform pt = _transform.Find("Point_" + (i+1));
			if (pt != null)
			{
				pt.name = "Point_" + i;
			}
		}

		UpdatePoint();
		_checkTransformChildrenChanged = true;
	}

	private void Awake()
	{
		_transform = transform;

		// Restores sibling order from the names and adds a Point component to any named child
		// lacking one before Points are built.
		for (int i = 0; i < _transform.childCount; i++)
		{
			Transform pt = _transform.Find("Point_" + i);
			if (pt != null)
			{
				pt.SetSiblingIndex(i);
				if (pt.GetComponent<Point>() == null)
				{
					pt.gameObject.AddComponent<Point>();
				}
			}
		}

		UpdatePoint();
	}

	private void Start()
	{
	}

	private void OnTransformChildrenChanged()
	{
		if (!_checkTransformChildrenChanged)
		{
			return;
		}

		if (_transform == null)
		{
			return;
		}

		// From the last child back, rounds its local position to two decimals and compares it with
		// each earlier sibling; the first match found searching backwards pulls the child to just
		// after that sibling.
		for (int i = _transform.childCount - 1; i > 0; i--)
		{
			Transform item = _transform.GetChild(i);

			float px, py, pz;
			// Rounds half-up on the third decimal. Example: 1.236 has digit 6, so (int)(123.6 + 1)
			// / 100 gives 1.24; 1.234 has digit 4 and truncates to 1.23.
			var thirdDigit = (int)(item.localPosition.x * 1000) % 10;
			px = thirdDigit >= 5 ? (int)(item.localPosition.x * 100 + 1) / 100.0f : (int)(item.localPosition.x * 100) / 100.0f;
			thirdDigit = (int)(item.localPosition.y * 1000) % 10;
			py = thirdDigit >= 5 ? (int)(item.localPosition.y * 100 + 1) / 100.0f : (int)(item.localPosition.y * 100) / 100.0f;
			thirdDigit = (int)(item.localPosition.z * 1000) % 10;
			pz = thirdDigit >= 5 ? (int)(item.localPosition.z * 100 + 1) / 100.0f : (int)(item.localPosition.z * 100) / 100.0f;

			for (int j = i - 1; j > -1; j--)
			{
				Transform lastItem = _transform.GetChild(j);

				float lx, ly, lz;
				thirdDigit = (int)(lastItem.localPosition.x * 1000) % 10;
				lx = thirdDigit >= 5 ? (int)(lastItem.localPosition.x * 100 + 1) / 100.0f : (int)(lastItem.localPosition.x * 100) / 100.0f;
				thirdDigit = (int)(lastItem.localPosition.y * 1000) % 10;
				ly = thirdDigit >= 5 ? (int)(lastItem.localPosition.y * 100 + 1) / 100.0f : (int)(lastItem.localPosition.y * 100) / 100.0f;
				thirdDigit = (int)(lastItem.localPosition.z * 1000) % 10;
				lz = thirdDigit >= 5 ? (int)(lastItem.localPosition.z * 100 + 1) / 100.0f : (int)(lastItem.localPosition.z * 100) / 100.0f;

				if (px == lx && py == ly && pz == lz)
				{
					item.SetSiblingIndex(j + 1);
					break;
				}
			}
		}

		// Renames every child to its sibling position and adds any missing Point, so UpdatePoint's
		// name lookups succeed.
		for (int i = 0; i < _transform.childCount; i++)
		{
			Transform item = _transform.GetChild(i);
			item.gameObject.name = "Point_" + i;
			Point pt = item.GetComponent<Point>();
			if (pt == null)
			{
				pt = item.gameObject.AddComponent<Point>();
			}
		}

		UpdatePoint();
	}

	private void OnDrawGizmos()
	{
		// DrawGizmos draws the path lines in this color.
		Gizmos.color = Color.white;

		DrawGizmos(false);
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;

		DrawGizmos(true);
	}

	private void UpdatePoint()
	{
		// Looks each point up by name, so names must run from Point_0 to Point_{childCount-1}
		// without gaps; a missing name leaves Find returning null.
		Points = new Point[_transform.childCount];
		for (int i = 0; i < _transform.childCount; i++)
		{
			Points[i] = _transform.Find("Point_" + i).GetComponent<Point>();
		}

		PrecalculatePathData();
	}

	/// <summary>
	/// 计算路径上各个节点的相对长度等数据
	/// </summary>
	private void PrecalculatePathData()
	{
		// With fewer than two points there is no segment; only a warning is logged and segment
		// data and TotalLength stay as they were.
		if (Points.Length < 2)
		{
			Debug.LogWarning("Lane must has more than 2 Points");
			return;
		}

		TotalLength = 0;
		Points[0].ParentLane = this;
		Points[0].SegmentLength = 0f;
		Points[0].Index = 0;

		// Example: local positions (0,0,0), (3,0,4), (3,0,10) give SegmentLength 0, 5, 6 and
		// TotalLength 11. Lengths come from local positions, so they are in the lane's local
		// space.
		for (int i = 1; i < Points.Length; i++)
		{
			Vector3 dir = Points[i].Transform.localPosition - Points[i - 1].Transform.localPosition;
			// Each point faces the next; GetSegmentNearestPoint uses this forward as the segment
			// direction, so nearest-point queries depend on this step.
			Points[i - 1].Transform.localRotation = Quaternion.LookRotation(dir);
			// Overwrites the inner links, so only the first point's LastPt and the last point's
			// NextPt can refer to other lanes.
			Points[i - 1].NextPt = Points[i];
			Points[i].LastPt = Points[i - 1];
			Points[i].Index = i;
			Points[i].ParentLane = this;
			Points[i].SegmentLength = dir.magnitude;
			TotalLength += Points[i].SegmentLength;
		}

		// The last point has no next point to face, so it copies the previous rotation.
		Points[Points.Length - 1].Transform.localRotation = Points[Points.Length - 2].Transform.localRotation;
	}

	/// <summary>
	/// 绘制Lane相关的3D效果
	/// </summary>
	private void DrawGizmos(bool selected)
	{
		// Rebuilding on every draw keeps the gizmos current while points are dragged in the
		// editor.
		if (EditMode)
		{
			UpdatePoint();
		}

		if (Points == null || Points.Length <= 0)
		{
			return;
		}

		///@生成左换道拓扑
		if (EditMode)
		{
			Color color = Gizmos.color;
			Gizmos.color = Color.red;

			int beginPt = -1;
			int endPt = -1;

			// A lane-change pair is drawn between two consecutive points that both have LeftPt; a
			// point without LeftPt ends the run. After drawing, endPt becomes the new beginPt so
			// the next linked point continues the chain.
			for (int i = 0; i < Points.Length; i++)
			{
				//是否有左边车道的点
				if (Points[i].LeftPt != null)
				{
					//检测头尾的节点
					if (beginPt == -1)
						beginPt = i;
					else
						endPt = i;
				}
				else if (beginPt != -1)
					beginPt = -1;

				//检测是否同时存在头尾节点
				if (beginPt != -1 && endPt > beginPt)
				{
					//换道后的车道线
					Lane laneChanged = Points[beginPt].LeftPt.ParentLane;
					//换道区间节点连线数
					int lineNum = (int)(Points[endPt].SegmentLength / _changeLaneMapInterval);
					//换道车道单节点长度
					float oldLaneInterval = Points[endPt].SegmentLength / lineNum;
					//左换道车道单节点长度
					float laneChangedInterval = Points[endPt].LeftPt.SegmentLength / lineNum;

					Gizmos.DrawLine(Points[beginPt].Transform.position, Points[beginPt].LeftPt.Transform.position);
					// Example: a 5-unit segment gives lineNum 10 and interval 0.5; j takes 0, 2,
					// 4, 6 and 8, so rungs sit at 0, 1, 2, 3 and 4 units along both lanes.
					for (int j = 0; j < lineNum; j += 2)
					{
						//车道线上的点
						LanePoint laneP = GetPointFromIndex(beginPt, Mathf.Clamp(oldLaneInterval * j, 0, Points[endPt].SegmentLength));
						//换道拓扑上的点
						LanePoint laneChangedP = laneChanged.GetPointFromIndex(Points[beginPt].LeftPt.Index, Mathf.Clamp(laneChangedInterval * j, 0, Points[endPt].LeftPt.SegmentLength));
						//方向
						Vector3 dir = (laneP.Position - laneChangedP.Position).normalized;

						//设置显示的换道拓扑线
						if ((laneP.Position - laneChangedP.Position).sqrMagnitude < 1f)
							dir = Points[beginPt].Transform.right;
						else
							Gizmos.DrawLine(laneP.Position, laneChangedP.Position);

						//显示换道拓扑线的方向提示
						Vector3 upV = Quaternion.Euler(0f, 6f, 0f) * dir + laneChangedP.Position;
						// The arrowhead's tip is the other lane's sample, with wings 6 degrees
						// either side of the line back toward this lane. When the samples are
						// under 1 unit apart no rung is drawn and dir falls back to the point's
						// right axis.
						Vector3 downV = Quaternion.Euler(0f, -6f, 0f) * dir + laneChangedP.Position;
						Gizmos.DrawLine(laneChangedP.Position, upV);
						Gizmos.DrawLine(laneChangedP.Position, downV);
					}
					Gizmos.DrawLine(Points[endPt].Transform.position, Points[endPt].LeftPt.Transform.position);

					beginPt = endPt;
					endPt = -1;
				}
			}

			///@生成右换道拓扑
			beginPt = -1;
			endPt = -1;

			// Same pairing as the left pass, but through RightPt; the fallback arrow direction
			// uses the negated right axis.
			for (int i = 0; i < Points.Length; i++)
			{
				if (Points[i].RightPt != null)
				{
					//检测头尾的节点
					if (beginPt == -1)
						beginPt = i;
					else
						endPt = i;
				}
				else if (beginPt != -1)
					beginPt = -1;

				if (beginPt != -1 && endPt > beginPt)
				{
					//换道后的车道线
					Lane laneChanged = Points[beginPt].RightPt.ParentLane;
					//换道区间节点连线数
					int lineNum = (int)(Points[endPt].SegmentLength / _changeLaneMapInterval);
					//换道车道单节点长度
					float oldLaneInterval = Points[endPt].SegmentLength / lineNum;
					//右换道车道单节点长度
					float laneChangedInterval = Points[endPt].RightPt.SegmentLength / lineNum;

					Gizmos.DrawLine(Points[beginPt].Transform.position, Points[beginPt].RightPt.Transform.position);
					for (int j = 0; j < lineNum; j += 2)
					{
						//车道线上的点
						LanePoint laneP = GetPointFromIndex(beginPt, Mathf.Clamp(oldLaneInterval * j, 0, Points[endPt].SegmentLength));
						//换道拓扑上的点
						LanePoint laneChangedP = laneChanged.GetPointFromIndex(Points[beginPt].RightPt.Index, Mathf.Clamp(laneChangedInterval * j, 0, Points[endPt].RightPt.SegmentLength));
						//方向
						Vector3 dir = (laneP.Position - laneChangedP.Position).normalized;

						//设置显示的换道拓扑线
						if ((laneP.Position - laneChangedP.Position).sqrMagnitude < 1f)
							dir = -Points[beginPt].Transform.right;
						else
							Gizmos.DrawLine(laneP.Position, laneChangedP.Position);

						//显示换道拓扑线的方向提示
						Vector3 upV = Quaternion.Euler(0f, 6f, 0f) * dir + laneChangedP.Position;
						Vector3 downV = Quaternion.Euler(0f, -6f, 0f) * dir + laneChangedP.Position;
						Gizmos.DrawLine(laneChangedP.Position, upV);
						Gizmos.DrawLine(laneChangedP.Position, downV);
					}
					Gizmos.DrawLine(Points[endPt].Transform.position, Points[endPt].RightPt.Transform.position);

					beginPt = endPt;
					endPt = -1;
				}
			}

			Gizmos.color = color;
		}

		///@路径线拓扑
		for (int i = 0; i < Points.Length - 1; i++)
		{
			// Segments shorter than 2 units get only the line, no arrow.
			Gizmos.DrawLine(Points[i].Transform.position, Points[i + 1].Transform.position);
			if (Points[i + 1].SegmentLength < 2)
				continue;
			Vector3 center = Vector3.Lerp(Points[i].Transform.position, Points[i + 1].Transform.position, 0.5f);
			// The chevron's tip is the segment midpoint and its wings lie one unit back along the
			// reversed forward, so it points from Points[i] toward Points[i+1].
			Vector3 forward = -Points[i].Transform.forward;
			Vector3 up = Quaternion.Euler(0, 10, 0) * forward + center;
			Vector3 down = Quaternion.Euler(0, -10, 0) * forward + center;
			Gizmos.DrawLine(center, up);
			Gizmos.DrawLine(center, down);
			Gizmos.DrawLine(up, down);
		}

		Gizmos.color = Color.yellow;
		// Yellow line from the last point into the following lane's first point, when linked.
		if (null != Points[Points.Length - 1].NextPt)
		{
			Gizmos.DrawLine(Points[Points.Length - 1].Transform.position, Points[Points.Length - 1].NextPt.Transform.position);
		}
	}

	/// <summary>
	/// 绘制左换道Gizmos
	/// </summary>
	private void DrawGizmos_MapLane(int i)
	{
		int beginPt = -1;
		int endPt = -1;

		Color color = Gizmos.color;
		Gizmos.color = Color.red;

		if (Points[i].LeftPt != null)
		{
			if (beginPt == -1)
				beginPt = i;
			else
				endPt = i;
		}
		else if (beginPt != -1)
			beginPt = -1;

		if (beginPt != -1 && endPt > beginPt)
		{
			Lane laneChanged = Points[beginPt].LeftPt.ParentLane;
			int lineNum = (int)(Points[endPt].SegmentLength / _changeLaneMapInterval);
			float oldLaneInterval = Points[endPt].SegmentLength / lineNum;
			float laneChangedInterval = Points[endPt].LeftPt.SegmentLength / lineNum;
			Gizmos.DrawLine(Points[beginPt].Transform.position, Points[beginPt].LeftPt.Transform.position);
			for (int j = 0; j < lineNum; j += 2)
			{
				LanePoint laneP = GetPointFromIndex(beginPt, Points[beginPt].SegmentLength + Mathf.Clamp(oldLaneInterval * j, 0, Points[endPt].SegmentLength));
				LanePoint laneChangedP = laneChanged.GetPointFromIndex(beginPt, Points[beginPt].LeftPt.SegmentLength + Mathf.Clamp(laneChangedInterval * j, 0, Points[endPt].LeftPt.SegmentLength));
				Gizmos.DrawLine(laneP.Position, laneChangedP.Position);

				Vector3 dir = (laneP.Position - laneChangedP.Position).normalized;
				Vector3 upV = Quaternion.Euler(0f, 6f, 0f) * dir + laneChangedP.Position;
				Vector3 downV = Quaternion.Euler(0f, -6f, 0f) * dir + laneChangedP.Position;
				Gizmos.DrawLine(laneChangedP.Position, upV);
				Gizmos.DrawLine(laneChangedP.Position, downV);
			}
			Gizmos.DrawLine(Points[endPt].Transform.position, Points[endPt].LeftPt.Transform.position);

			beginPt = endPt;
			endPt = -1;
		}

		Gizmos.color = color;
	}

	/// <summary>
	/// 绘制Gizmos
	/// </summary>
	private void DrawGizmos()
	{
		if (EditMode)
		{
			UpdatePoint();
		}

		if (Points == null || Points.Length <= 0)
		{
			return;
		}

		// Draws the same line and chevron as DrawGizmos(bool) for every segment, without the
		// length filter or lane-change pairs.
		for (int i = 0; i < Points.Length-1; i++)
		{
			Gizmos.DrawLine(Points[i].Transform.position, Points[i + 1].Transform.position);
			Vector3 center = Vector3.Lerp(Points[i].Transform.position, Points[i + 1].Transform.position, 0.5f);
			Vector3 forward = -Points[i].Transform.forward;
			Vector3 up = Quaternion.Euler(0, 10, 0) * forward + center;
			Vector3 down = Quaternion.Euler(0, -10, 0) * forward + center;
			Gizmos.DrawLine(center, up);
			Gizmos.DrawLine(center, down);
			Gizmos.DrawLine(up, down);
		}
	}

	/// <summary>
	/// 输出点与某线段的距离(本迭代中用来获得某个车道上的节点点信息)
	/// </summary>
	private LanePoint GetSegmentNearestPoint(Vector3 point, int ep0Index, int ep1Index, ref float sqrDistance, ref float projectiveLength)
	{
		// Projects the point onto the start point's forward axis and clamps the projection to the
		// segment's ends, 0 and segmentLength.
		LanePoint result = LanePoint.Zero;

		//方向
		Vector3 forward = Points[ep0Index].Transform.forward;
		//当前线段的长度
		float segmentLength = Points[ep1Index].SegmentLength;

		//计算当前点与起始点的距离
		Vector3 pathToPoint = point - Points[ep0Index].Transform.position;
		//计算路径线相对点的长度
		projectiveLength = Vector3.Dot(forward, pathToPoint);

		// Clamped ends take that end point's own forward as direction; interior results use the
		// segment direction.
		if (projectiveLength < 0)
		{
			result.Position = Points[ep0Index].Transform.position;
			result.Direction = Points[ep0Index].Transform.forward;
			projectiveLength = 0;
		}
		else if (projectiveLength > segmentLength)
		{
			result.Position = Points[ep1Index].Transform.position;
			result.Direction = Points[ep1Index].Transform.forward;
			projectiveLength = segmentLength;
		}
		else
		{
			// Example: start at (0,0,0) facing (0,0,1), segment length 5 and point (2,0,3) give
			// projection 3, result (0,0,3) and sqrDistance 4.
			result.Position = forward * projectiveLength;
			result.Position += Points[ep0Index].Transform.position;
			result.Direction = forward;
		}

		// Returned as squared distance; only used for comparison.
		sqrDistance = (point - result.Position).sqrMagnitude;

		return result;
	}
}
