using ArenaNET;

namespace PriraTor.AlignmentObjects.Components.Sensors
{
	internal partial class LucidVisionCamera
	{
		// Returns false if name is not found in the map or the camera refuses the entry.
		private static bool SetEnum(INodeMap map, string name, string symbolic)
		{
			try
			{
				if (!(map.GetNode(name) is IEnumeration node))
				{
					return false;
				}
				node.Symbolic = symbolic;
			}
			catch (ArenaNET.TimeoutException)
			{
				return false;
			}
			catch (ArenaNET.AccessException)
			{
				return false;
			}
			catch (ArenaNET.InvalidArgumentException)
			{
				return false;
			}

			return true;
		}
	}
}
