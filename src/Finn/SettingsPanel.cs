/*
 * A settings page panel that adds nothing to FinnPanel; SettingsContainer shows and hides it.
 */
using UnityEngine;

namespace Finn
{
	public class SettingsPanel : FinnPanel
	{
	}
}
