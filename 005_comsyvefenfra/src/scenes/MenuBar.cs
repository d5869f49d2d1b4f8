/*
 * Declares a menu bar scene type that adds nothing to BaseScene.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class MenuBar : BaseScene
	{
	}
}
