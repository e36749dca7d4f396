// Stand-in for iTween: DrawLine, an editor gizmo that draws a path segment by segment through UnityEngine.Gizmos, which
// draw nothing here.
using UnityEngine;

public class iTween
{
	public static void DrawLine(Vector3[] line, Color color)
	{
		Gizmos.color = color;
		for (int i = 1; i < line.Length; i++)
			Gizmos.DrawLine(line[i - 1], line[i]);
	}
}
