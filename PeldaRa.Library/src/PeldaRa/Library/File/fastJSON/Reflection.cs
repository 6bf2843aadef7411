namespace PeldaRa.Library.File.fastJSON
{
	/// <summary>
	/// Property accessors kept in the cached property infos.
	/// </summary>
	internal sealed class Reflection
	{
		public delegate object GenericSetter(object target, object value);
		public delegate object GenericGetter(object obj);
	}
}
