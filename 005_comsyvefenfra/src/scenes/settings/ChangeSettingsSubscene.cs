/*
 * Empty settings subscene component with no fields or behaviour.
 */
using UnityEngine;

namespace com.syvefen.fra.scenes.settings
{
	public class ChangeSettingsSubscene : MonoBehaviour
	{
	}
}
