/*
 * A Unity paint surface. Paint mode turns pointer drags on a canvas into line renderers and dot
 * objects under PaintCollector, and fill mode flood-fills regions of an overlay mask into a shared
 * fill texture. Init has to finish as a coroutine before Update does anything, because it builds
 * the fill object and the combine render texture. On a mode change, on enable, or on release with
 * too many paint objects, combineTex is handed to a CamGrab with a callback; that callback
 * destroys the paint objects and clears the fill texture. A busy counter and a combining flag
 * together drive IsBusy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.seldelix.games.shared.doodle;

namespace com.norvibex.games.paint
{
	[System.Serializable]
	public class UISpriteName 
	{
		public string name;
	}

	/// <summary>
	/// Keeps every paint object in paintObjects so that a combine or a canvas clear can destroy all
	/// of them together. The fill pixels and the overlay mask share one 1024x1024 index space.
	/// </summary>
	public class PaintDrawer : MonoBehaviour 
	{
		public PaintGUIController GuiController;

		public UITexture PaintBorders;
		public BoxCollider WhitePaper;
		public GameObject PaintCollector;
		public GameObject BrushBlueprint;
		public LineRenderer LineBlueprint;
		public GameObject Overlay;

		public Camera CombineCam;
		public UITexture CombineView;
		private bool combineSetupComplete = false;

		public int MaxPaintObjectCount = 35;
		private List<GameObject> paintObjects = new List<GameObject>();

		private Vector3 canvasBottomLeft;
		private Vector3 canvasTopRight;
		private int canvasWidth;
		private int canvasHeight;

		private DrawMode mode;
		private bool isInitialized = false;

		public bool IsBusy
		{
			// True while any busy section is open, while a combine is pending, or before Init has
			// set isInitialized.
			get { return busyStack || isCombining || !isInitialized; }
		}
		private int busyStackCount = 0;
		/// <summary>
		/// Acts as a counter, not a flag: setting true increments and setting false decrements, so
		/// nested fills and clears balance out. Every set also disables this component (which stops
		/// Update) and GUI interaction while the count is above zero. Each true must be matched by
		/// exactly one false, or the component stays disabled.
		/// </summary>
		private bool busyStack
		{
			get { return busyStackCount > 0; }
			set {
				if(value)
				{
					++busyStackCount;
				}
				else 
				{
					--busyStackCount;
				}
				this.enabled = !busyStack;
				GuiController.SetUserInteractionActive(!busyStack);
			}
		}

		private RenderTexture combineRenderTexture;
		private Texture2D combineTex;
		private CamGrab combineCamGrab;
	
		public DrawMode Mode
		{
			get { return mode; }
			// Only a real change logs and combines, so the strokes made in one mode are handed to
			// the grab before the other mode starts. The combine is skipped if IsBusy.
			set
			{
				if (value != mode) 
				{
					TBLog.LogInfo("-> Mode: "+value.ToString());
					mode = value;
					CombinePaintAndCanvasIfNotBusy(); //Combine on mode toggle
				}
			}
		}

		private float _brushSize;
		public float BrushSize {
			get {
				return _brushSize;
			}
			// LineWidth is read from the lossy (world) scale, so line renderers match the dot size
			// even when parent transforms scale the blueprint.
			set {
				_brushSize = value;
				BrushBlueprint.transform.localScale = new Vector3(value,value,1);
				LineWidth = BrushBlueprint.transform.lossyScale.x;
			}
		}

		public LayerMask canvasLayerMask;
		public LayerMask overlayLayerMask;
		public float LineWidth;
		private Color32 col;
		public Color32 LineColor
		{
			get { return col; }
			// Every assignment raises the depth offset by 0.001, even when the colour is
			// unchanged.
			set { 
				col = value;
				currentPaintObjectZPos += 0.001f;
			}
		}

		private Texture2D _overlayTex;
		public Texture2D overlayTex
		{
			get{ return _overlayTex; }
			// Samples the texture down to 1024x1024 and marks a pixel as blocking when its alpha
			// exceeds FillThreshold/255. With the default 10 that is about 0.039. Sampling happens
			// before Compress, so the map comes from the uncompressed pixels. Assigning null
			// clears the map but still sets the material texture.
			set{
				_overlayTex = value;
				if(overlayTex != null)
				{
					Color[] cols = TextureScale.ThreadedScaleToArray(overlayTex, overlayFillWidth, overlayFillHeight, true);

					overlayTex.Compress(true);
					overlayTex.filterMode = FilterMode.Bilinear;
					overlayFillMap = new bool[cols.Length];
					float threshold = (float)FillThreshold / (float)255.0;
					for(int i = 0; i < cols.Length; i++)
					{
						overlayFillMap[i] = (cols[i].a > threshold);
					}
				}
				else
				{
					overlayFillMap = null;
				}
				Overlay.renderer.sharedMaterial.mainTexture = _overlayTex;

			}
		}

		public void SetOverlayActive(bool active)
		{
			Overlay.SetActive(active);
		}
		/// <summary>
		/// These sizes also give fillTex its dimensions, so one index (x + y*1024) addresses the
		/// mask, the filled array and fillTexColors alike.
		/// </summary>
		private const int overlayFillWidth = 1024;
		private const int overlayFillHeight = 1024;
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		void OnEnable()
		{
            // Re-enabling combines the strokes. If a busy section is still open, the component
            // turns itself straight back off, matching what the busyStack setter enforces.
            CombinePaintAndCanvasIfNotBusy(); //Combine on Button State Change
			if(busyStack)
				this.enabled = false;
		}

		public IEnumerator Init()
		{
			Input.multiTouchEnabled = false;

			linePoints = new List<Vector3>();
			Overlay.SetActive(true);

			// The fill texture is cleared to transparent before it is attached. Its object copies
			// the overlay's local transform, so the pixels a fill writes line up with the overlay
			// UVs that ProcessInput reads.
			fillTex = new Texture2D(overlayFillWidth, overlayFillHeight);
			yield return StartCoroutine(Co_ClearFillTex());
			fillTexObject = (GameObject)Instantiate(BrushBlueprint);
			fillTexObject.transform.parent = PaintCollector.transform;
			fillTexObject.transform.localPosition = Overlay.transform.localPosition;
			fillTexObject.transform.localScale = Overlay.transform.localScale;
			fillTexObject.transform.localRotation = Overlay.transform.localRotation;
			fillTexObject.name = "FillTex";
			fillTexObject.gameObject.layer = BrushBlueprint.layer;
			fillTexObject.renderer.material.mainTexture = fillTex;
			fillTexObject.renderer.castShadows = false;
			fillTexObject.renderer.receiveShadows = false;
			fillTexObject.gameObject.SetActive(true);

			yield return StartCoroutine(Co_SetupCombinePaintAndCanvas());

			isInitialized = true;
		}
		private IEnumerator Co_SetupCombinePaintAndCanvas()
		{
			//calaculate the coordinates of the canvas in screen pixels
			Vector3 canvasBottomLeft = UICamera.mainCamera.WorldToScreenPoint(PaintBorders.worldCorners[0]);
			Vector3 canvasTopRight = UICamera.mainCamera.WorldToScreenPoint(PaintBorders.worldCorners[2]);
			//calculate the width and height
			int canvasWidth = (int)Mathf.Abs(canvasBottomLeft.x-canvasTopRight.x);
			int canvasHeight = (int)Mathf.Abs(canvasBottomLeft.y-canvasTopRight.y);

			//this calculation is for the full screen resoltion
			float camSize = (float)canvasHeight / (float)Mathf.Min(Screen.width,Screen.height);

			// The orthographic size is the canvas height divided by the shorter screen side. For
			// example, a canvas 768 pixels high on a 768x1024 screen gives 1.0.
			CombineCam.orthographicSize = camSize; 

			//the textures need to be exactly the canvas size
			combineRenderTexture = RenderTexture.GetTemporary(canvasWidth,canvasHeight,24,RenderTextureFormat.ARGB32,RenderTextureReadWrite.sRGB,1);
			combineRenderTexture.name = "CombineCamRenderTexture";
			CombineCam.targetTexture = combineRenderTexture;

			CombineCam.enabled = false;
			// Matches the render texture's size. Point filtering and clamping stop the baked
			// canvas from blurring or wrapping at its edges.
			combineTex = new Texture2D(combineRenderTexture.width,combineRenderTexture.height,TextureFormat.ARGB32,false);
			combineTex.filterMode = FilterMode.Point;
			combineTex.wrapMode = TextureWrapMode.Clamp;
			combineTex.name = "CombineTexture";

			//White paper
			ClearTex(combineTex, Color.white);
			// Waits one frame between the CPU-side white fill and the GPU blit into the render
			// texture.
			yield return null;
			combineRenderTexture.DiscardContents(); //do a DEEP clear
			RenderTexture.active = combineRenderTexture;
			GL.Clear(true, true, Color.white);
			Graphics.Blit(combineTex, combineRenderTexture);
			RenderTexture.active = null;

			CombineCam.enabled = true;
			CombineView.mainTexture = combineRenderTexture;

			combineCamGrab = CombineCam.GetOrAddComponent<CamGrab>();
			combineCamGrab.enabled = false;
		}

		/// <summary>
		/// The render texture came from GetTemporary, so it is released to that pool rather than
		/// destroyed.
		/// </summary>
		private void OnDestroy()
		{
			RenderTexture.ReleaseTemporary(combineRenderTexture);
			DestroyImmediate(fillTex);
			DestroyImmediate(fillTexObject);
			DestroyImmediate(combineTex);
		}

		void Update()
		{
			if(!isInitialized)
				return;

			// Each frame the render texture is reset to white and refilled from combineTex, so
			// CombineCam renders this frame on top of the baked image.
			combineRenderTexture.DiscardContents(); //do a DEEP clear
			RenderTexture.active = combineRenderTexture;
			GL.Clear(true, true, Color.white);
			Graphics.Blit(combineTex, combineRenderTexture);
			RenderTexture.active = null;

			ProcessInput();

			// With the defaults, a stroke that goes past 200 points starts a new line renderer
			// that keeps its last 5 points. That way the two segments overlap instead of leaving a
			// gap.
			if(linePoints.Count > MaxPointCountInLine)
			{
				SetUpNewLine(true);
			}
		}

		private void ProcessInput()
		{
			if(Mode == DrawMode.Paint) 
			{
				if(Input.GetMouseButton(0)) 
				{
					if(CheckIfCanvasHit())
					{
						Vector2 mp = Input.mousePosition;
						Vector3 toolPos = UICamera.currentCamera.ScreenToWorldPoint (new Vector3(mp.x, mp.y, 0));

						// Points are stored multiplied by ScaleFactor, and PaintDot and
						// SetLinePoints divide by it again when placing objects.
						toolPos = new Vector3(toolPos.x*ScaleFactor, toolPos.y*ScaleFactor, 0);
						
						Vector3 pos3d = PaintCollector.transform.InverseTransformPoint(toolPos);
						// Z is the negated depth offset, so every new stroke sits in front of
						// earlier ones.
						pos3d.z = -currentPaintObjectZPos;
						
						//new line?
						if(linePoints.Count == 0) {
							TBLog.LogInfo("PaintStroke Start");
							SetUpNewLine(false);

							linePoints.Add(pos3d);
							PaintDot(pos3d);
						}
						else {
							// A repeated position is skipped. Every new point refits the whole
							// stroke through BezierReduceLine.
							if(linePoints[linePoints.Count-1] != pos3d) {
								
								//avoid same position 
								linePoints.Add(pos3d);
								BezierReduceLine();	
							}
						}
					}
					else
					{
						// Dragging off the canvas while held ends the stroke with a closing dot.
						// Returning to the canvas starts a fresh stroke.
						if(linePoints.Count > 0)
						{
							PaintDot(linePoints[linePoints.Count-1]);
							linePoints.Clear();
							lineRenderer = null;
							TBLog.LogInfo("PaintStroke Exit End");

						}
					}
				}
				//button up?
				if(Input.GetMouseButtonUp(0)) {
					//add latest pos - needed, because we always remove last pos
					if(linePoints.Count > 0)
					{
						PaintDot(linePoints[linePoints.Count-1]);
						linePoints.Clear();
						lineRenderer = null;
						TBLog.LogInfo("PaintStroke Up End");

					}
				}
			}
			else
			{
				// Fill mode reacts only to a fresh press while nothing is busy. The hit must carry
				// a textured renderer and a MeshCollider, since textureCoord comes from mesh
				// colliders, and must be on the object named Overlay.
				if(Input.GetMouseButtonDown(0) && !IsBusy)
				{
					RaycastHit hit;
					if(Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity, overlayLayerMask))
					{
						Renderer renderer = hit.collider.renderer;
						MeshCollider meshCollider = hit.collider as MeshCollider;
						if (renderer == null || renderer.sharedMaterial == null || renderer.sharedMaterial.mainTexture == null || meshCollider == null || hit.collider.gameObject.name != "Overlay")
						{
							return;
						}

						Vector2 pixelUV = hit.textureCoord;
						// Converts UV to fill pixels. For example, UV (0.5, 0.25) becomes pixel
						// (512, 256).
						pixelUV.x *= overlayFillWidth;
						pixelUV.y *= overlayFillHeight;
						StartCoroutine(FillArea((int)pixelUV.x, (int)pixelUV.y, LineColor));
					}
				}
			}

			// Checked in both modes. After a release with more than MaxPaintObjectCount objects
			// (35 by default), the objects are handed off for combining.
			if((Input.GetMouseButtonUp(0)) && paintObjects.Count > MaxPaintObjectCount)
			{
				TBLog.LogInfo("Combine on Up && MaxPaintObjectCount");
				CombinePaintAndCanvasIfNotBusy();
			}
		}
		
		private void CombinePaintAndCanvasIfNotBusy()
		{
			if(IsBusy)
				return;

			TBLog.LogInfo("--CombinePaintAndCanvas!");
			isCombining = true;
			// isCombining is set before scheduling, so IsBusy stays true until
			// Co_FinishedCombinePaintAndCanvas clears it.
			combineCamGrab.ScheduleGrab(combineTex, FinishedCombinePaintAndCanvas, false, false);
		}
		private bool isCombining = false;

		private void FinishedCombinePaintAndCanvas()
		{
			// The outer coroutine is hosted on the grab component; the nested StartCoroutine
			// inside it still runs on this component.
			combineCamGrab.StartCoroutine(Co_FinishedCombinePaintAndCanvas());
		}
		private IEnumerator Co_FinishedCombinePaintAndCanvas()
		{
			TBLog.LogInfo("--Finished CombinePaintAndCanvas");

			//destroy paintobjects
			for (int i = 0; i < paintObjects.Count; i++) 
			{
				Destroy(paintObjects[i]);
			}
			paintObjects.Clear();
			linePoints.Clear();
			lineRenderer = null;

			yield return StartCoroutine(Co_ClearFillTex());
			// Resets the depth offset once the strokes are gone, so z values do not keep climbing
			// across combines.
			currentPaintObjectZPos = 0.5f;

			isCombining = false;
		}

		public IEnumerator GetTexRectFromActiveRenderTarget(Texture2D tex, Vector2 startPos)
		{
			// Waiting for the end of the frame lets rendering finish before ReadPixels copies a
			// tex-sized rectangle from startPos in the active target.
			yield return new WaitForEndOfFrame();
			tex.ReadPixels(new Rect(startPos.x,startPos.y,tex.width,tex.height),0,0);
			tex.Apply();
		}

		
		/// <summary>
		/// Clears the render tex.
		/// </summary>
		private void ClearRenderTex(RenderTexture rt, Color c)
		{
			// DiscardContents tells the GPU the old contents can be dropped before the full clear.
			rt.DiscardContents(); //do a DEEP clear
			RenderTexture.active = combineRenderTexture;
			GL.Clear(true, true, c);
			RenderTexture.active = null;
		}

		// fills the texture with one color
		private void ClearTex(Texture2D tex, Color c)
		{
			// Builds a full-size array of one colour and uploads it with a single SetPixels and
			// Apply.
			Color[] cols = new Color[tex.width*tex.height];
			for(int i = 0; i < cols.Length; i++)
				cols[i] = c;
			
			tex.SetPixels(cols);
			tex.Apply();
		}
		
		private IEnumerator Co_ClearFillTex()
		{
			// Resets every fill pixel to white with zero alpha, so the fill object shows nothing
			// until a fill writes colour.
			fillTexColors = new Color32[fillTex.width*fillTex.height];
			for(int i = 0; i < fillTexColors.Length; i++)
				fillTexColors[i] = new Color32(255,255,255,0);

			fillTex.SetPixels32(fillTexColors);
			fillTex.Apply();

			yield return new WaitForEndOfFrame();
		}

		public IEnumerator Co_ClearCanvas()
		{
			TBLog.LogInfo("Clear Canvas");
			// Holds the busy counter for the whole clear and releases it once the cleared textures
			// have been presented at frame end.
			busyStack = true;

			for (int i = 0; i < paintObjects.Count; i++) 
			{
				Destroy(paintObjects[i]);
			}
			paintObjects.Clear();
			linePoints.Clear();

			yield return StartCoroutine(Co_ClearFillTex());

			ClearTex(combineTex, Color.white);
			ClearRenderTex(combineRenderTexture, Color.white);
			
			yield return new WaitForEndOfFrame();

			busyStack = false;
		}

		/// <summary>
		/// create new line from last pos
		/// </summary>
		/// <param name="stitch">If set to <c>true</c> stitch.</param>
		private void SetUpNewLine(bool stitch)
		{
			if(stitch) 
			{
				// Keeps the newest NumLineStitchPoints points. For example, 201 points with stitch
				// 5 removes 196 and keeps 5. The list must hold at least that many points.
				linePoints.RemoveRange(0, linePoints.Count-NumLineStitchPoints);
			}
			else 
			{
				linePoints.Clear();
			}
			
			// The line object is added to paintObjects, so the next combine or clear destroys it.
			GameObject g = new GameObject();
			lineRenderer = g.AddComponent<LineRenderer>(); 
			lineRenderer.gameObject.name = "New Line";
			lineRenderer.transform.parent = PaintCollector.transform;
			lineRenderer.transform.localScale = Vector3.one;
			lineRenderer.transform.localPosition = Vector3.zero;
			lineRenderer.sharedMaterial = LineBlueprint.sharedMaterial;
			lineRenderer.SetWidth(LineWidth, LineWidth);
			lineRenderer.SetColors(LineColor, LineColor);
			lineRenderer.gameObject.layer = BrushBlueprint.layer;
			lineRenderer.useWorldSpace = false;
			lineRenderer.receiveShadows = false;
			lineRenderer.castShadows = false;
			
			paintObjects.Add(g);
		}

		private void PaintDot(Vector3 pos)
		{
			GameObject g = (GameObject)Instantiate(BrushBlueprint);
			g.transform.parent = PaintCollector.transform;
			g.transform.localScale = BrushBlueprint.transform.localScale;
			
			// Divides the ScaleFactor back out of the stored point; z is kept as given.
			g.transform.localPosition = new Vector3(pos.x/ScaleFactor, pos.y/ScaleFactor, pos.z);
			g.name = "Dot";
			g.gameObject.layer = BrushBlueprint.layer;
			g.renderer.castShadows = false;
			g.renderer.receiveShadows = false;
			g.gameObject.SetActive(true);
			SetVertexColor(g, LineColor);
			paintObjects.Add(g.gameObject);
		}

		private bool CheckIfCanvasHit()
		{
			Vector3 mousePos = Input.mousePosition;

			Ray ray = UICamera.currentCamera.ScreenPointToRay (mousePos);
			RaycastHit hitInfo;
			if(Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, canvasLayerMask)) 
			{
				// Only the nearest hit on the canvas layers counts, and it must be the WhitePaper
				// collider itself.
				return (hitInfo.collider == WhitePaper);
			}
			return false;
		}
		
		private void BezierReduceLine()
		{
			BezierPath bezier = new BezierPath();
			// The whole stroke is resampled on each call, and its result replaces every vertex of
			// the current line renderer.
			bezier.SamplePoints(linePoints, 0f, 10f, 0.33f);
			List<Vector3> drawingPoints = bezier.GetDrawingPoints2();

			SetLinePoints(drawingPoints);
		}
		
		
		private void SetLinePoints(List<Vector3> drawingPoints) 
		{
			//if there is at leaste one point to draw at all
			if(drawingPoints.Count > 1) {
				lineRenderer.SetVertexCount(drawingPoints.Count);
				
				for (int j = 0; j < drawingPoints.Count; j++) {
					
					lineRenderer.SetPosition(j, new Vector3(drawingPoints[j].x/ScaleFactor, drawingPoints[j].y/ScaleFactor, drawingPoints[j].z));
				}
			}
		}
		
		private void SetVertexColor(GameObject g, Color32 c) 
		{
			// Reading mesh gives this object its own mesh instance, so colouring one dot leaves
			// the blueprint and other dots unchanged.
			Mesh m = g.GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = m.vertices;
			Color32[] colors = new Color32[vertices.Length];
			for (int i = 0; i < vertices.Length; i++) {
				colors[i] = c;
			}
			m.colors32 = colors;
		}

		[HideInInspector]
		public float ScaleFactor;

		public int NumLineStitchPoints = 5;
		public int MaxPointCountInLine = 200;

		private List<Vector3> linePoints;

		/// <summary>
		/// The current paint object z position. This avoids new z-fighting as every new object will get closer to the camera
		/// Gets reset after combining the paint into the canvas
		/// </summary>
		private float currentPaintObjectZPos;
		public int fillStepsPerRefresh = 20000;
		public byte FillThreshold = 10;
		private LineRenderer lineRenderer;

		private Color32[] fillTexColors;
		private bool[] overlayFillMap;
		private bool[] filled;
		
		private GameObject fillTexObject;
		private Texture2D fillTex;

		public IEnumerator FillArea(int aX, int aY, Color32 aFillColor)
		{
			busyStack = true;
			
			yield return new WaitForEndOfFrame();
			
			TBLog.LogInfo("Fill Start ...");
			
			currentPaintObjectZPos += 0.001f; //needs to be raised because we set vertexcolors, thus we need a new object to draw another (maybe overlapping) vertexColorFIll
			// Moves the shared fill object forward to the new depth before the fill writes to it.
			fillTexObject.transform.localPosition = new Vector3(fillTexObject.transform.localPosition.x, fillTexObject.transform.localPosition.y, -currentPaintObjectZPos);
			
			yield return StartCoroutine(Co_FloodFill(aX, aY, aFillColor));
			
			busyStack = false;
		}
		
		/// <summary>
		/// Breadth-first flood fill over overlayFillMap that writes the colour into fillTexColors
		/// and uploads in batches.
		/// </summary>
		private IEnumerator Co_FloodFill(int startX, int startY, Color32 toValue)
		{
			filled = new bool[overlayFillMap.Length];
			
			bool[] map = overlayFillMap;
			
			// Because 1024x1024 = 4^10, the shift is 10. A pixel at (3, 2) then has index 3 +
			// 2*1024 = 2051.
			int shift = (int)Mathf.Round(Mathf.Log(map.Length, 4)); //assuming width == height i.e 2^(2n)
			int startIndex = startX + (startY << shift);
			// Starting on a blocking pixel ends the fill without changing anything.
			if (map[startIndex]) //no fill
			{
				TBLog.LogInfo("No fill, hit line");
				yield break;
			}
			
			//prepare to iterate
			int size = 1 << shift;
			int xMask = size - 1;
			int w = size;
			
			//do not go past the texture's edges
			int minXForHorizontalCheck = 1;
			// A left neighbour exists only when x is at least 1 and a right one when x is at most
			// 1022. The row above exists only from index 1024 on, and the row below only up to
			// length minus 1025.
			int maxXForHorizontalCheck = w - 1 - 1;
			int minIndexForVerticalCheck = w;
			int maxIndexForVerticalCheck = map.Length - w - 1;
			
			//be sure to set the proper size
			int capacity = size * 2;
			
			int mask = capacity - 1;
			int tail = 0;   // position of tail
			int head = 0;   // position of head
			int[] queue = new int[capacity];
			
			fillTexColors[startIndex] = toValue;
			queue[tail++ & mask] = startIndex;
			
			
			int steps = 0;
			int index = 0;
			int x = 0;
			int i = 0;
			
			while (tail - head > 0)
			{
				//increment queue position - particularly head to exit while loop
				index = queue[head++ & mask];
				//get index for left right up down of point
				x = index & xMask;
				
				i = 0;
				if (x >= minXForHorizontalCheck)
				{
					i = index - 1;
					// Every in-range neighbour is coloured and marked, including blocking ones, so
					// the line pixels bordering a region also take the fill colour. Only open,
					// unfilled pixels are queued, and marking them stops them being queued twice.
					if (!map[i] && !filled[i])
					{
						queue[tail++ & mask] = i;
					}
					fillTexColors[i] = toValue;
					filled[i] = true;
				}
				
				if (x <= maxXForHorizontalCheck)
				{
					i = index + 1;
					if (!map[i] && !filled[i])
					{
						queue[tail++ & mask] = i;
					}
					fillTexColors[i] = toValue;
					filled[i] = true;
				}
				
				if (index >= minIndexForVerticalCheck)
				{
					i = index - w;
					if (!map[i] && !filled[i])
					{
						queue[tail++ & mask] = i;
					}
					fillTexColors[i] = toValue;
					filled[i] = true;
				}
				
				if (index <= maxIndexForVerticalCheck)
				{
					i = index + w;
					if (!map[i] && !filled[i])
					{
						queue[tail++ & mask] = i;
					}
					fillTexColors[i] = toValue;
					filled[i] = true;
				}
				steps++;

				// With the default setting, every 20000 dequeued pixels the progress is uploaded
				// and the fill yields a frame.
				if(steps > fillStepsPerRefresh)
				{
					steps = 0;
					
					fillTex.SetPixels32(fillTexColors);
					
					fillTex.Apply();
					yield return new WaitForEndOfFrame();
				}
			}
			
			steps = 0;
			
			// The last upload covers whatever changed after the final batch.
			fillTex.SetPixels32(fillTexColors);
			fillTex.Apply();
			
			yield return new WaitForEndOfFrame();
			
			//clear memory
			filled = null;
			
			yield break;
		}
	}//eo class
}//eo ns
