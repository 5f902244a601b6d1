/*
 * Holds one lane node: Lane fills in its parent, index, links and the length of the segment ending
 * at it (0 for the first), and reads Transform for positions. The node also draws its own marker
 * gizmo.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Point : MonoBehaviour
{
	//节点的Transform
	[HideInInspector]
	public Transform Transform;
	//父Lane
	public Lane ParentLane;
	//当前线段的长度
	public float SegmentLength;
	//当前节点的顺序index
	public int Index;

	/// <summary>
	/// 左侧换道的节点
	/// </summary>
	public Point LeftPt;
	/// <summary>
	/// 右侧换道的节点
	/// </summary>
	public Point RightPt;
	/// <summary>
	/// 上一个节点
	/// </summary>
	public Point LastPt;
	/// <summary>
	/// 下一个节点
	/// </summary>
	public Point NextPt;

	[HideInInspector]
	public Shape GizmosShape;
	[HideInInspector]
	public bool ShowGizmos = true;
	[HideInInspector]
	public Color GizmosColor = Color.red;
	[HideInInspector]
	public float GizmosSize = 0.1f;

	public enum Shape
	{
		Sphere,
		Cube,
		WireSphere,
		WireCube
	}

	private void Awake()
	{
		Transform = transform;
	}

	private void OnDrawGizmos()
	{
		if (!ShowGizmos)
		{
			return;
		}
		DrawPoint(false);
	}

	private void OnDrawGizmosSelected()
	{
		if (!ShowGizmos)
		{
			return;
		}
		DrawPoint(true);
	}

	private void DrawPoint(bool selected)
	{
		// Lane reads Transform directly, so it is cached here as well as in Awake, in case drawing
		// runs first.
		if (Transform == null)
		{
			Transform = transform;
		}

		Gizmos.color = GizmosColor;

		switch (GizmosShape)
		{
			case Shape.Sphere:
				Gizmos.DrawSphere(Transform.position, GizmosSize);
				break;
			case Shape.Cube:
				// Cube edge is twice GizmosSize, matching the sphere's diameter.
				Gizmos.DrawCube(Transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
				break;
			case Shape.WireSphere:
				Gizmos.DrawWireSphere(Transform.position, GizmosSize);
				break;
			case Shape.WireCube:
				Gizmos.DrawWireCube(Transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
				break;
		}

		// When selected, each shape is drawn again in green in the opposite style: wire over solid
		// and solid over wire.
		if (selected)
		{
			Gizmos.color = Color.green;

			switch (GizmosShape)
			{
				case Shape.Sphere:
					Gizmos.DrawWireSphere(Transform.position, GizmosSize);
					break;
				case Shape.Cube:
					Gizmos.DrawWireCube(Transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
					break;
				case Shape.WireSphere:
					Gizmos.DrawSphere(Transform.position, GizmosSize);
					break;
				case Shape.WireCube:
					Gizmos.DrawCube(Transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
					break;
			}
		}
	}
}
