using UnityEngine;

using Zallelia.Mynos.Math;

namespace Zallelia.Mynos.Extensions
{
	public static class ComponentExtensions
	{
		public static bool HasComponent<T>(this Component thisComponent) where T : Component
		{
			if (thisComponent.GetComponentInChildren<T>() == null)
			{
				return false;
			}

			return true;
		}

		public static bool TryGetComponent<T>(this Component thisComponent, out T t) where T : Component
		{
			t = thisComponent.GetComponentInChildren<T>();

			if (t == null) return false;

			return true;
		}
	}

	public static class GameObjectExtensions
	{
		/// <summary>
		/// Searches a component in the GameObject; if it does not find one
		/// it tries to find it on the parent transform. If there is no parent
		/// or the component could not be found, null is returned.
		/// </summary>
		public static T GetComponentAtParents<T>(this GameObject gameObject) where T : Component
		{
			Transform t = gameObject.transform;
			T c = null;

			while (c == null && t != null)
			{
				c = t.GetComponent<T>();
				t = t.parent;
			}

			return c;
		}
	}


	public static class NavMeshAgentExtensions
	{
		public static float GetBaseOffsetCorrection(this NavMeshAgent thisNavMeshAgent)
		{
			Vector3 scale = thisNavMeshAgent.transform.localScale;
			float y = System.Math.Abs(scale.y);
			float radius = thisNavMeshAgent.GetRadius();
			float diameter = radius * 2;
			float height = thisNavMeshAgent.height * y;
			float correction = 0;

			if (height < diameter)
			{
				correction += (diameter - height) / 2.0f;
			}

			correction *= System.Math.Sign(scale.y);

			return correction;
		}
		public static Vector3 GetBottom(this NavMeshAgent thisNavMeshAgent)
		{
			Vector3 scale = thisNavMeshAgent.transform.localScale;
			Vector3 pos = thisNavMeshAgent.transform.position;
			float y = System.Math.Abs(scale.y);
			float baseOffset = thisNavMeshAgent.baseOffset;
			float correction = thisNavMeshAgent.GetBaseOffsetCorrection();
			Vector3 vec = new Vector3();

			vec.x = pos.x;
			vec.y = (pos.y - (baseOffset * y + correction) * System.Math.Sign(scale.y));
			vec.z = pos.z;

			return vec;
		}
		/// <summary>
		/// Return the total diameter of the NavMeshAgent
		/// </summary>
		public static float GetDiameter(this NavMeshAgent thisNavMeshAgent)
		{
			return thisNavMeshAgent.GetRadius() * 2;
		}
		public static float GetDistanceTo(this NavMeshAgent thisNavMeshAgent, NavMeshAgent navMeshAgent)
		{
			float dist = Vector3.Distance(thisNavMeshAgent.transform.position, navMeshAgent.transform.position);
			float radiusSelf = thisNavMeshAgent.GetRadius();
			float radiusOther = navMeshAgent.GetRadius();
			float distMinusRadii = dist - radiusSelf - radiusOther;

			return distMinusRadii;
		}
		public static float GetRadius(this NavMeshAgent thisNavMeshAgent)
		{
			Vector3 scale = thisNavMeshAgent.transform.localScale;
			float maxScale = System.Math.Max(System.Math.Abs(scale.x), System.Math.Abs(scale.z));
			float radius = thisNavMeshAgent.radius;

			return maxScale * radius;
		}
		public static float GetHeight(this NavMeshAgent thisNavMeshAgent)
		{
			Vector3 scale = thisNavMeshAgent.transform.localScale;
			float scaledDiameter = thisNavMeshAgent.GetDiameter();
			float scaledHeight = thisNavMeshAgent.height * System.Math.Abs(scale.y);
			float scaledHeightToUse = System.Math.Max(scaledDiameter, scaledHeight);

			return scaledHeightToUse;
		}
		public static Vector3 GetTop(this NavMeshAgent thisNavMeshAgent)
		{
			Vector3 pos = thisNavMeshAgent.transform.position;
			float height = thisNavMeshAgent.GetHeight();
			Vector3 vec = new Vector3();

			vec.x = pos.x;
			vec.y = thisNavMeshAgent.GetBottom().y + height;
			vec.z = pos.z;

			return vec;
		}
	}

	public static class Vector3Extensions
	{
		public static Vector3 AlignX(this Vector3 thisVectorThree, Vector3 vectorThree)
		{
			return new Vector3(vectorThree.x, thisVectorThree.y, thisVectorThree.z);
		}

		public static Vector3 AlignY(this Vector3 thisVectorThree, Vector3 vectorThree)
		{
			return new Vector3(thisVectorThree.x, vectorThree.y, thisVectorThree.z);
		}

		public static Vector3 AlignZ(this Vector3 thisVectorThree, Vector3 vectorThree)
		{
			return new Vector3(thisVectorThree.x, thisVectorThree.y, vectorThree.z);
		}
	}

	public static class VectorConversions
	{
		public static Vector3F ToMynosVector(this Vector3 v)
		{
			return new Vector3F(
				v.x,
				v.y,
				v.z);
		}

		public static Vector2F ToMynosVector(this Vector2 v)
		{
			return new Vector2F(
				v.x,
				v.y);
		}

		public static Vector3 ToUnityVector(this Vector3F v)
		{
			return new Vector3(
				v.X,
				v.Y,
				v.Z);
		}

		public static Vector2 ToUnityVector(this Vector2F v)
		{
			return new Vector2(
				v.X,
				v.Y);
		}
	}
}
