/*
 * Shows or hides the chapter home lighting by reading and writing its own game object's active
 * flag.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using App;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

public class ChapterHomeLightingController : UXFormattedComponent
{
	public bool IsActive
	{
		get => gameObject.activeSelf;
		set => gameObject.SetActive(value);
	}
}
