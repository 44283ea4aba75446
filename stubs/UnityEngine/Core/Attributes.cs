// Stand-in for UnityEngine: the Inspector and script attributes (no effect headless except RequireComponent).
using System;
namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	/// <summary>
	/// Unlike in Unity, Header and Space derive from Attribute, not PropertyAttribute.
	/// </summary>
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string pHeader) { } }
	public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float pHeight) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type pType) { m_Type0 = pType; }
	}
}
