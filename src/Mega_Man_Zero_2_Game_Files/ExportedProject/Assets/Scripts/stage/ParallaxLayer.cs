/*
 * Holds one background layer's serialized depth, size, wrap, scroll-factor and move-speed
 * settings, plus a camera and running positions hidden from the Inspector; it has no behaviour of
 * its own.
 */
using System;
using UnityEngine;

[Serializable]
public class ParallaxLayer {
	
	[HideInInspector] public Camera cam;
	
	[Header("Layer Settings")]
	public float layerDepth = 0.0f;
	public StageLayerIDs layerMask;
	
	[Header("Size Settings")]
	public float xSize;
	public float ySize;
	
	[Header("Wrapping Settings")]
	public bool wrapX = false;
	public bool wrapY = false;
	
	[Header("Factor Settings")]
	public float xFactor;
	public float yFactor;
	public float zoomFactor;
	
	[Header("Move Speed Settings")]
	public float xMoveSpeed = 0.0f;
	public float yMoveSpeed = 0.0f;
	
	/// <summary>
	/// Accumulated movement offsets, kept apart from the settings above.
	/// </summary>
	[HideInInspector] public float xMovePos = 0.0f;
	[HideInInspector] public float yMovePos = 0.0f;
	
	[HideInInspector] public float xpos;
	[HideInInspector] public float ypos;
}
