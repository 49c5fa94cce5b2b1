/*
 * Draws a wall tile as a sprite top and two side quads whose meshes are shared by every wall.
 * Whenever Map.Rotation changes, PreRotation must run first: it reshapes the shared meshes and
 * picks which x and y side is shown. Each wall's Update then moves its pieces, and Tick sets their
 * draw order against the player. Damage lazily adds a canvas with a stacking number that rises and
 * fades, and Dispose removes the per-wall objects and materials.
 */
using System;
using UnityEngine;
using TMPro;
using System.Collections;

internal class Wall : Entity {
	/// <summary>
	/// The values index disabledFaces, so that array has one slot per member, five in all.
	/// </summary>
	internal enum Faces:byte {
		Top=0,
		North=1,
		South=2,
		East=3,
		West=4,
	}
	private static readonly GameObject baseFace;
	private static readonly GameObject baseWall;
	private static Vector3 cachedTopPosition;
	private static readonly Mesh xMesh, yMesh;
	protected static Faces cachedXDir, cachedYDir;
	private const string SORTING_LAYER="Entity";

	/// <summary>
	/// Builds off-screen templates at z -100 on layer 10 for each Wall to clone. It needs
	/// CameraScript.GetInstance set first. C# runs the TRIANGLES and UV field initializers before
	/// this body, so MESH can read them.
	/// </summary>
	static Wall() {
		baseFace=new GameObject("baseFace", typeof(SpriteRenderer));
		baseWall=new GameObject("baseWall", typeof(MeshRenderer), typeof(MeshFilter));

		baseWall.transform.position=baseFace.transform.position=new Vector3(0,0,-100);

		MeshRenderer defaultWall=baseWall.GetComponent<MeshRenderer>();
		defaultWall.material=CameraScript.GetInstance.StaticMaterial;
		defaultWall.allowOcclusionWhenDynamic= false;
		defaultWall.shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;
		baseFace.GetComponent<SpriteRenderer>().material=CameraScript.GetInstance.StaticMaterial;
		defaultWall.sortingLayerName=SORTING_LAYER;
		baseWall.layer=10;
		baseFace.GetComponent<SpriteRenderer>().sortingLayerName="TopWall";
		baseFace.layer=10;

		cachedTopPosition=new Vector3();
		yMesh=MESH();
		yMesh.MarkDynamic();
		yMesh.Optimize();
		xMesh=MESH();
		xMesh.MarkDynamic();
		xMesh.Optimize();
		PreRotation();
	}
	/// <summary>
	/// A unit quad from (0,0) to (1,1) made of two triangles. VERTICES returns a fresh array on
	/// each call.
	/// </summary>
	protected static Mesh MESH () => new Mesh () {
		vertices=VERTICES(),
		triangles=TRIANGLES,
		uv=UV
	};
	private static Vector3[] VERTICES() => new Vector3[] {
		new Vector3(0, 0, 0),
		new Vector3(1, 0, 0),
		new Vector3(0, 1, 0),
		new Vector3(1, 1, 0)
	};
	private static readonly int[] TRIANGLES= new int[] {
		0, 2, 1,
		2, 3, 1
	};
	private static readonly Vector2[] UV= new Vector2[] {
		new Vector2(0, 0),
		new Vector2(1, 0),
		new Vector2(0, 1),
		new Vector2(1, 1)
	};
	/// <summary>
	/// Example: at rotation 0, sin is 0 and cos is 1, so the top sprite rises one unit, the y mesh
	/// is the flat unit square, cachedYDir is South and cachedXDir is West. At 90 the top shifts
	/// one unit in x and cachedXDir becomes East. Exactly 0 and 180 count as West.
	/// </summary>
	internal static void PreRotation() {
		float rot=Map.Rotation*Mathf.Deg2Rad;
		cachedTopPosition.x=Mathf.Sin(rot);
		cachedTopPosition.y=Mathf.Cos(rot);
		yMesh.SetVertices(new Vector3[4] {
			new Vector2(cachedTopPosition.x, 1-cachedTopPosition.y),
			new Vector2(1+cachedTopPosition.x, 1-cachedTopPosition.y),
			new Vector3(0, 1, 0),
			new Vector3(1, 1, 0)
		});
		yMesh.RecalculateBounds();
		yMesh.Optimize();
		xMesh.SetVertices(new Vector3[4] {
			new Vector2(-cachedTopPosition.y, 1-cachedTopPosition.x),
			new Vector2(1-cachedTopPosition.y, 1-cachedTopPosition.x),
			new Vector3(0, 1, 0),
			new Vector3(1, 1, 0)
		});
		xMesh.RecalculateBounds();
		xMesh.Optimize();
		cachedYDir=(Map.Rotation>270||Map.Rotation<90)?Faces.South:Faces.North;
		cachedXDir=(Map.Rotation>0&&Map.Rotation<180)?Faces.East:Faces.West;
	}
	protected readonly GameObject topFace, xFace, yFace;
	protected Vector2 cachedXPosition, cachedYPosition;
	protected readonly SpriteRenderer topRenderer;
	protected readonly MeshRenderer xRenderer, yRenderer;
	protected readonly bool[] disabledFaces;
	/// <summary>
	/// Clones both side templates and the top template and parents the sides to the top. One
	/// texture index is shared by both sides and by the fallback top sprite.
	/// </summary>
	internal Wall(ObjectStats stats, ObjectDescription desc, GameManager manager):base(stats, desc, manager) {
		//pre alloc some stuff
		disabledFaces= new bool[Enum.GetNames(typeof(Faces)).Length];

		//create new object based off template
		xFace=UnityEngine.Object.Instantiate(baseWall);
		xRenderer=xFace.GetComponent<MeshRenderer>();
		xFace.GetComponent<MeshFilter>().mesh=xMesh;

		// With n textures, Next(0, n) picks 0 to n-1; with one texture the index is 0.
		int textureIndex=desc.Textures.Count>1?manager.GlobalRandom.Next(0, desc.Textures.Count):0;

		// Reading .material gives this renderer its own material copy, so each face holds its own
		// texture.
		xRenderer.material.mainTexture=Utils.RotateTexture(Utils.GetTexture(desc.Textures[textureIndex]), true);
		xFace.transform.Rotate(0, 0, 90);




		yFace=UnityEngine.Object.Instantiate(baseWall);
		yRenderer=yFace.GetComponent<MeshRenderer>();
		yFace.GetComponent<MeshFilter>().mesh=yMesh;
		yRenderer.material.mainTexture=Utils.RotateTexture(Utils.GetTexture(desc.Textures[textureIndex]), true);

		topFace=UnityEngine.Object.Instantiate(baseFace);

		xFace.transform.parent=yFace.transform.parent=topFace.transform;
		yFace.layer=topFace.layer=xFace.layer=10;

		topRenderer=topFace.GetComponent<SpriteRenderer>();
		// A null first top texture falls back to the chosen side texture.
		topRenderer.sprite=desc.TopTextures[0]??desc.Textures[textureIndex];
		Update();
	}
	internal void SetState(bool state) => topFace.SetActive(state);
	/// <summary>
	/// Takes effect on the next Update. EnableFaces clears every flag.
	/// </summary>
	internal void DisableFace(Faces face) {
		disabledFaces[(byte) face]=true;
	}
	internal void EnableFaces() {
		for(int i=0; i<disabledFaces.Length; i++) {
			disabledFaces[i]=false;
		}
	}
	/// <summary>
	/// The side offsets are read back from the top's transform after it moves. A top at (3,5) puts
	/// a West x face at (3.5,4.5) and a South y face at (2.5,3.5).
	/// </summary>
	internal virtual void Update() {
		GameObjectUtils.Move(topFace, this.Position.X-cachedTopPosition.x, this.Position.Y+cachedTopPosition.y, 0f);
		// A disabled face on the facing side hides the whole x face.
		if(cachedXDir==Faces.East&&!disabledFaces[(byte) Faces.East]) {
			cachedXPosition.x=topFace.transform.position.x+1.5f;
			cachedXPosition.y=topFace.transform.position.y-0.5f;
			GameObjectUtils.Move(xFace, cachedXPosition);
			xFace.SetActive(true);
		}
		else if(cachedXDir==Faces.West&&!disabledFaces[(byte) Faces.West]) {
			cachedXPosition.x=topFace.transform.position.x+0.5f;
			cachedXPosition.y=topFace.transform.position.y-0.5f;
			GameObjectUtils.Move(xFace, cachedXPosition);
			xFace.SetActive(true);
		}
		else {
			xFace.SetActive(false);
		}
		if(cachedYDir==Faces.North&&!disabledFaces[(byte) Faces.North]) {
			cachedYPosition.x=topFace.transform.position.x-0.5f;
			cachedYPosition.y=topFace.transform.position.y-0.5f;
			GameObjectUtils.Move(yFace, cachedYPosition);
			yFace.SetActive(true);
		}
		else if(cachedYDir==Faces.South&&!disabledFaces[(byte) Faces.South]) {
			cachedYPosition.x=topFace.transform.position.x-0.5f;
			cachedYPosition.y=topFace.transform.position.y-1.5f;
			GameObjectUtils.Move(yFace, cachedYPosition);
			yFace.SetActive(true);
		}
		else {
			yFace.SetActive(false);
		}
		if(damageCanvas!=null)
			GameObjectUtils.SetRotation(damageCanvas.gameObject, Map.Rotation);
	}

	private Canvas damageCanvas;
	private EntityCourotineLoader CoroutineLoader;
	private TextMeshProUGUI stackText;
	/// <summary>
	/// Sorts each visible side by a point on it, moved one unit for West x faces and North y faces.
	/// It must run after Update has set the cached positions.
	/// </summary>
	internal void Tick() {
		if(xFace.activeSelf) {
			xRenderer.sortingOrder=CalculateSortingOrder(cachedXDir==Faces.West?cachedXPosition.x-1f:cachedXPosition.x, cachedXPosition.y);
		}
		if(yFace.activeSelf) {
			yRenderer.sortingOrder=CalculateSortingOrder(cachedYPosition.x, cachedYDir==Faces.North?cachedYPosition.y+1f:cachedYPosition.y);
		}
	}
	protected int CalculateSortingOrder(Vector2 pos) => CalculateSortingOrder(pos.x, pos.y);
	/// <summary>
	/// Returns 0 until a player exists. Distances are measured from the player's rendered position
	/// minus 10. The rotation range picks the main axis, weighted 1000, while the other axis breaks
	/// ties, weighted 10. Angles 135 and 225 take the first range, 45 the second and 315 the third.
	/// Example: in the last branch, with RotationSin not above 0, xDist 5 and yDist 2 give
	/// 2000-10*(-5)=2050.
	/// </summary>
	protected int CalculateSortingOrder(float x, float y) {
		if(Manager.Map.Player==null)
			return 0;
		float xDist=Manager.Map.Player.RenderedPosition.X-10-x, yDist=Manager.Map.Player.RenderedPosition.Y-10-y;
		if(Map.Rotation is >=135 and <=225) {
			return -(int) (yDist*1000-10*(Map.RotationSin>0?-xDist:xDist));
		}
		if(Map.Rotation is >=45 and <=135) {
			return -(int) (xDist*1000-10*(Map.RotationCos>0?yDist:-yDist));
		}
		if(Map.Rotation is >=225 and <=315) {
			return (int) (xDist*1000-10*(Map.RotationCos>0?-yDist:yDist));
		}
		return (int) (yDist*1000-10*(Map.RotationSin>0?xDist:-xDist));
	}
	/// <summary>
	/// The first call adds the coroutine host and the canvas that ApplyNotification needs. Later
	/// hits add to a live stacked number: "-5" plus a hit of 3 parses "5" and shows "-8".
	/// </summary>
	internal void Damage(ushort amount) {
		
		if(damageCanvas==null) {
			CoroutineLoader=topFace.AddComponent<EntityCourotineLoader>();
			damageCanvas=UnityEngine.Object.Instantiate(GamePrefabs.GameEntityCanvas).GetComponent<Canvas>();
			damageCanvas.transform.SetParent(topFace.transform);
			damageCanvas.worldCamera=CameraScript.self;
			damageCanvas.transform.localPosition=Vector3.zero;
			damageCanvas.sortingLayerName="UI";
			GameObjectUtils.SetRotation(damageCanvas.gameObject, Map.Rotation);
		}
		if(stackText==null) {
			stackText=ApplyNotification("-"+amount, new Color(1, 0, 0, 0), true);
		}
		else {
			stackText.text="-"+(Utils.IntParseFast(stackText.text.Remove(0, 1))+amount);
		}
	}

	/// <summary>
	/// Callers must call Damage first. The text is raised by half of Size/100, so Size 100 places
	/// it 0.5 up.
	/// </summary>
	internal TextMeshProUGUI ApplyNotification(string text, Color color, bool removeStack=false) {
		TextMeshProUGUI textComponent=UnityEngine.Object.Instantiate(GamePrefabs.DamageText).GetComponent<TextMeshProUGUI>();
		textComponent.color=color;
		textComponent.transform.SetParent(damageCanvas.transform);
		textComponent.gameObject.MoveLocal(0, 1f*(Size/100f)/2, 0);
		GameObjectUtils.SetRotation(textComponent.gameObject, Map.Rotation);
		textComponent.text=text;
		CoroutineLoader.StartCoroutine(NotificationText(textComponent, removeStack));
		return textComponent;
	}
	/// <summary>
	/// Each call closes 7.5×deltaTime of the remaining gap. At deltaTime 0.02, a scale of 1.0
	/// aiming at 1.4 becomes 1.06. Z scale is set to 0.
	/// </summary>
	internal static void AnimateDamageTextScale(Transform child, Vector2 desiredScale) {
		float x=desiredScale.x-child.localScale.x;
		float y=desiredScale.y-child.localScale.y;
		child.localScale=new Vector3(child.localScale.x+x*7.5f*Time.deltaTime, child.localScale.y+y*7.5f*Time.deltaTime, 0);
	}
	/// <summary>
	/// Each frame the text rises 1.5 units per second and drifts sideways at a random speed in
	/// [-1/3, 1/3). Stage 0 grows it toward 1.4 until it passes 1.35, and stage 1 eases it back to
	/// 1. Once it is fully faded in and reaches height 1, stage 2 starts and, if removeStack is
	/// set, frees stackText for a new number. From height 2 it fades and shrinks, then it is
	/// destroyed.
	/// </summary>
	private IEnumerator NotificationText(TextMeshProUGUI textComponent, bool removeStack) {
		int stage=0;
		float randomXvelocity=((float) Manager.GlobalRandom.NextDouble()-0.5f)/1.5f;
		while(true) {
			yield return null;
			textComponent.gameObject.MoveLocal(textComponent.transform.localPosition.x+randomXvelocity*Time.deltaTime, textComponent.transform.localPosition.y+1.5f*Time.deltaTime, 0f);
			// The stage 2 check keeps fade-in from undoing the fade-out.
			if(stage!=2&&textComponent.color.a<1) {
				textComponent.ChangeUIAlpha(5f, true);
			}
			else if(textComponent.transform.localPosition.y>=1) {
				if(stage==1) {
					if(removeStack) {
						stackText=null;
					}
					stage=2;
				}
				else if(textComponent.transform.localPosition.y>=2) {
					if(textComponent.color.a>0) {
						textComponent.ChangeUIAlpha(-5f, true);
						AnimateDamageTextScale(textComponent.transform, new Vector2(0, 0));
					}
					else {
						UnityEngine.Object.Destroy(textComponent.gameObject);
						break;
					}
				}
			}
			if(stage==0) {
				AnimateDamageTextScale(textComponent.transform, new Vector2(1.4f, 1.4f));
				if(textComponent.transform.localScale.x>=1.35f) {
					stage=1;
				}
			}
			else if(stage==1) {
				AnimateDamageTextScale(textComponent.transform, new Vector2(1f, 1f));
			}
		}
	}
	/// <summary>
	/// Only per-wall objects are removed; the shared meshes and templates remain for other walls.
	/// </summary>
	internal void Dispose() {
		// The faces' own material copies and rotated textures go with them.
		UnityEngine.Object.Destroy(xRenderer.material.mainTexture);
		UnityEngine.Object.Destroy(xRenderer.material);
		UnityEngine.Object.Destroy(yRenderer.material.mainTexture);
		UnityEngine.Object.Destroy(yRenderer.material);
		UnityEngine.Object.Destroy(topFace);
		UnityEngine.Object.Destroy(xFace);
		UnityEngine.Object.Destroy(yFace);

		base.Dispose();
	}
}
