using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos.Extensions;

namespace Zallelia.Mynos.Util
{
	/// <summary>
	/// Nav-mesh helpers for followers: what stands in an agent's way, found with a mesh of parallel rays
	/// over the agent's width and height, and a free position beside a path.
	/// </summary>
	public static class MynosMovement
	{
		// Obstacles on each portion of a path (corner i to corner i + 1), under the key i.
		public static bool DetectObstaclesWithRays(NavMeshAgent agent, Vector3[] corners, string layerName,
			float detectionMeshSize, out Dictionary<int, List<GameObject>> obstacles, bool debug, float debugLifetime)
		{
			obstacles = new Dictionary<int, List<GameObject>>();
			// corners lie on the nav mesh, under the agent's position
			Vector3 baseOffset = agent.transform.position - agent.GetBottom();

			// Fewer than two corners give no portion, so the result is an empty dictionary and
			// false. Portions without obstacles get no key.
			for (int i = 0; i < corners.Length - 1; i++)
			{
				List<GameObject> portionObstacles;
				if (DetectObstaclesWithRays(agent, corners[i] + baseOffset, corners[i + 1] + baseOffset, layerName,
					detectionMeshSize, out portionObstacles, debug, debugLifetime))
				{
					obstacles.Add(i, portionObstacles);
				}
			}
			return obstacles.Count > 0;
		}

		// What the agent meets when it goes from one position to another: one ray through the middle of each
		// detectionMeshSize cell of its cross-section.
		public static bool DetectObstaclesWithRays(NavMeshAgent agent, Vector3 from, Vector3 to, string layerName,
			float detectionMeshSize, out List<GameObject> obstacles, bool debug, float debugLifetime)
		{
			obstacles = new List<GameObject>();
			Vector3 direction = to - from;
			// The horizontal axis across the direction of travel. A vertical direction gives a
			// zero side, and then all columns fall on one line.
			Vector3 side = Vector3.Normalize(Vector3.Cross(Vector3.up, direction));
			Vector3 bottom = from + agent.GetBottom() - agent.transform.position;
			float width = agent.GetDiameter();
			float height = agent.GetHeight();
			// For example, width 1 and mesh size 0.3 give 4 columns, offset by -0.375, -0.125,
			// 0.125 and 0.375 of the width. A cell larger than the agent still gives one ray.
			int columns = System.Math.Max(1, (int)System.Math.Ceiling(width / detectionMeshSize));
			int rows = System.Math.Max(1, (int)System.Math.Ceiling(height / detectionMeshSize));
			int layerMask = 1 << LayerMask.NameToLayer(layerName);

			for (int column = 0; column < columns; column++)
			{
				for (int row = 0; row < rows; row++)
				{
					// Rows sit at (row + 0.5) / rows of the height above the bottom: height 2 with
					// 4 rows gives 0.25, 0.75, 1.25 and 1.75.
					Vector3 origin = bottom + side * width * ((column + 0.5f) / columns - 0.5f) + Vector3.up * height * (row + 0.5f) / rows;
					// Rays reach only as far as the target. A GameObject hit by several rays is
					// listed once.
					foreach (RaycastHit hit in Physics.RaycastAll(new Ray(origin, direction), direction.magnitude, layerMask))
					{
						if (!obstacles.Contains(hit.collider.gameObject))
						{
							obstacles.Add(hit.collider.gameObject);
						}
						if (debug)
						{
							MynosDebugObjects.GetDebugSphere(hit.point, Color.red, 0.05f, debugLifetime);
						}
					}
				}
			}
			return obstacles.Count > 0;
		}

		// A position the agent can reach from initialPosition, away from the persecutee's path portion
		// (initialTarget to corner) by the minimum distance and both radii: beside the path, on the agent's
		// side first; on the last portion also beyond its end.
		public static bool TryGetFallbackPosition(NavMeshAgent agent, NavMeshAgent persecuteeAgent, Vector3 initialPosition,
			Vector3 initialTarget, Vector3 corner, float minimumDistance, float detectionMeshSize, out Vector3 position,
			bool isLast, bool debug, float debugLifetime)
		{
			Vector3 course = Vector3.Normalize(corner - initialTarget);
			Vector3 side = Vector3.Normalize(Vector3.Cross(Vector3.up, course));
			// For example, minimum distance 1 and radii 0.5 and 0.4 put the candidates 1.9 from
			// the path.
			float distance = minimumDistance + agent.GetRadius() + persecuteeAgent.GetRadius();
			// The point of the portion nearest to initialPosition: its projection onto the
			// portion, clamped to the portion's ends.
			Vector3 nearestOnPath = initialTarget + course * Mathf.Clamp(Vector3.Dot(initialPosition - initialTarget, course),
				0, Vector3.Distance(initialTarget, corner));

			// Points side toward initialPosition, so the first candidate lies on the agent's side
			// of the path.
			if (Vector3.Dot(initialPosition - nearestOnPath, side) < 0)
			{
				side = -side;
			}

			List<Vector3> candidates = new List<Vector3>() { nearestOnPath + side * distance, nearestOnPath - side * distance };
			if (isLast)
			{
				candidates.Add(corner + course * distance);
			}

			foreach (Vector3 candidate in candidates)
			{
				List<GameObject> obstacles;
				// Candidates are tried in order, and the first one reached by a clear straight
				// move on the Default layer wins. If all are blocked, position is initialPosition
				// and the result is false.
				bool blocked = DetectObstaclesWithRays(agent, initialPosition, candidate, "Default", detectionMeshSize,
					out obstacles, debug, debugLifetime);
				if (debug)
				{
					MynosDebugObjects.GetDebugSphere(candidate, blocked ? Color.red : Color.blue, agent.GetRadius(), debugLifetime);
				}
				if (!blocked)
				{
					position = candidate;
					return true;
				}
			}

			position = initialPosition;
			return false;
		}
	}
}
