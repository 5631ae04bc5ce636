using UnityEngine;
using Zallelia.Mynos.Util;

/// <summary>
/// En/Unhances the creation of standard Alcatraz prefabs
/// </summary>
public class AlcatrazCreator {

	/// <summary>
	/// The set and mother names are the lookup keys of FindSet and FindMotherInSet. If a name
	/// changes, the next call creates a new, empty group instead of finding the existing one.
	/// </summary>
	private static string MainSetName = "Main set";

	private static string GlobalStuffName = "Global";
	
	private static string CameraMotherName = "Cameras";
	
	private static string BackgroundsMotherName = "Layer props";
	
	private static string LightMotherName = "Lights";

	/// <summary>
	/// Creates a camera
	/// </summary>
	/// <returns>
	/// Gameobject of the camera.
	/// </returns>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='depth'>
	/// Render depth.
	/// </param>
	/// <param name='position'>
	/// Position.
	/// </param>
	/// <param name='layer'>
	/// Render layer (e.g. Character).
	/// </param>
	/// <param name='orthographic'>
	/// Is it an orthographic camera?
	/// </param>
	/// <param name='fieldOfView'>
	/// FOV.
	/// </param>
	/// <param name='near'>
	/// Near frustum.
	/// </param>
	/// <param name='far'>
	/// Far frustum.
	/// </param>
	public static GameObject CreateCamera(string name, int depth, Vector3 position, string layer, bool orthographic, float fieldOfView, float near, float far, float pitch, float heading) {
		GameObject createdCam = new GameObject();

		createdCam.AddComponent<EntityComponent>();
		// Every created entity takes the next id from MynosIdManager, so ids follow creation
		// order.
		createdCam.GetComponent<EntityComponent>().Id = MynosIdManager.RetrieveNextComponentId();

		createdCam.tag = "Untagged";
		createdCam.AddComponent<Camera>();
		// Clearing depth only lets cameras stack: each one draws over the image of the cameras
		// with lower depth.
		createdCam.camera.clearFlags = CameraClearFlags.Depth;

		createdCam.name = name;
		createdCam.camera.depth = depth;
		createdCam.camera.orthographic = orthographic;
		createdCam.transform.position = position;
		// A new object starts at identity rotation, so pitch and heading end up as absolute
		// angles.
		createdCam.transform.Rotate(pitch, heading, 0);
		createdCam.transform.localScale = new Vector3(1,1,1);
		createdCam.camera.renderingPath = RenderingPath.Forward;
		createdCam.layer = LayerMask.NameToLayer(layer);
		// The camera renders only its own layer. For example, layer 9 gives mask 1 << 9 = 512. The
		// name must be a defined layer, since NameToLayer returns -1 for an unknown name.
		createdCam.camera.cullingMask = 1 << LayerMask.NameToLayer(layer);
		// Only perspective cameras get the listener, follow, updater, post effects and background
		// plane. createClickCamera removes them again.
		if(!orthographic) {
			createdCam.AddComponent<AudioListener>();
			createdCam.AddComponent<CameraFollowCharacter>();
			createdCam.AddComponent<GameSystemUpdater>();

			AntialiasingAsPostEffect aa = createdCam.AddComponent<AntialiasingAsPostEffect>();

			EdgeDetectEffectNormals edge = createdCam.AddComponent<EdgeDetectEffectNormals>();
			edge.mode = EdgeDetectMode.TriangleDepthNormals;
			edge.sensitivityDepth = 10;
			edge.sensitivityNormals = 0.2f;

			//background for character illusion
			GameObject backgroundPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
			backgroundPlane.name = "BackgroundProjection";
			backgroundPlane.layer = createdCam.layer;
			// Each plane gets its own instance of the material, so changing one camera's
			// background leaves the others unchanged.
			backgroundPlane.renderer.sharedMaterial = Object.Instantiate(Resources.Load("BackgroundRenderMaterial")) as Material;
			backgroundPlane.transform.parent = createdCam.transform;
			// The plane sits 200 units ahead, and Euler(90, 180, 0) turns it towards the camera.
			// The far plane must exceed 200 or the plane is clipped. The 10x10 primitive scaled
			// 30x15 covers 300x150 units.
			backgroundPlane.transform.localPosition = new Vector3(0, 0, 200);
			backgroundPlane.transform.localRotation = Quaternion.Euler(new Vector3(90, 180, 0));
			backgroundPlane.transform.localScale = new Vector3(30, 1, 15);
		}
		else {
			// Half the vertical view, so the camera sees 120 units top to bottom.
			createdCam.camera.orthographicSize = 60;
		}
		// These are set for both projections. The field of view has no effect on an orthographic
		// camera.
		createdCam.camera.fov = fieldOfView;
		createdCam.camera.near = near;
		createdCam.camera.far = far;

		// Parenting comes last. The camera ends up under "Main set/Cameras", and the group is
		// created if missing.
		GameObject mainSetMother = FindMotherInSet(MainSetName, CameraMotherName);
		createdCam.transform.parent = mainSetMother.transform;

		return createdCam;
	}

	/// <summary>
	/// Creates the user interface camera.
	/// </summary>
	/// <returns>The user interface camera.</returns>
	public static GameObject CreateUICamera() {
		GameObject instanceUICam = Object.Instantiate(Resources.Load("Prefabs/UICamera")) as GameObject;
		// Instantiate appends "(Clone)"; removing it keeps the prefab's own name.
		instanceUICam.name = instanceUICam.name.Replace("(Clone)",string.Empty);

		GameObject globalMother = FindMotherInSet(GlobalStuffName, CameraMotherName);

		instanceUICam.transform.parent = globalMother.transform;
		
		return instanceUICam;
	}

	/// <summary>
	/// Creates the click camera.
	/// </summary>
	/// <returns>instance of clickcam</returns>
	/// <param name='position'>position</param>
	/// <param name='fieldOfView'>fov</param>
	/// <param name='near'>near plane</param>
	/// <param name='far'>far plane</param>
	/// <param name='pitch'>rotation</param>
	/// <param name='heading'>rotation</param>
	public static GameObject createClickCamera(Vector3 position, float fieldOfView, float near, float far, float pitch, float heading) {
		// The camera is built as a full perspective camera on layer "Click" with depth 7, then
		// stripped below.
		GameObject cameraRenderTarget = AlcatrazCreator.CreateCamera("ClickCamera", 7, position, "Click", false, fieldOfView, near, far , pitch, heading);
		GameObject globalMother = FindMotherInSet(GlobalStuffName, CameraMotherName);
		// This moves the camera from Main set/Cameras, where CreateCamera put it, to
		// Global/Cameras.
		cameraRenderTarget.transform.parent = globalMother.transform;
		// The MainCamera tag makes this the camera returned by Camera.main.
		cameraRenderTarget.tag = "MainCamera";

		// DestroyImmediate removes the components now, before NavmeshClickCamera is added, rather
		// than at the end of the frame.
		Object.DestroyImmediate(cameraRenderTarget.GetComponent<AudioListener>());
		Object.DestroyImmediate(cameraRenderTarget.GetComponent<CameraFollowCharacter>());
		Object.DestroyImmediate(cameraRenderTarget.GetComponent<AntialiasingAsPostEffect>());
		Object.DestroyImmediate(cameraRenderTarget.GetComponent<EdgeDetectEffectNormals>());
		Object.DestroyImmediate(cameraRenderTarget.GetComponent<GameSystemUpdater>());
		cameraRenderTarget.AddComponent<NavmeshClickCamera>();

		// Removes the BackgroundProjection plane, the only child CreateCamera adds.
		foreach(Transform t in cameraRenderTarget.transform) {
			Object.DestroyImmediate(t.gameObject);
		}

		return cameraRenderTarget;
	}

	/// <summary>
	/// Creates a background
	/// </summary>
	/// <returns>
	/// Background game object
	/// </returns>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='depth'>
	/// Depth.
	/// </param>
	/// <param name='layer'>
	/// Layer.
	/// </param>
	/// <param name='texture'>
	/// Texture.
	/// </param>
	public static GameObject CreateBackground(string name, float depth, string layer, Texture texture) {
		GameObject createBg = GameObject.CreatePrimitive(PrimitiveType.Plane);
		createBg.AddComponent<EntityComponent>();
		createBg.GetComponent<EntityComponent>().Id = MynosIdManager.RetrieveNextComponentId();

		// Removing the primitive's MeshCollider leaves the background with no collisions or
		// raycast hits.
		Object.DestroyImmediate(createBg.GetComponent<MeshCollider>());
		createBg.layer = LayerMask.NameToLayer(layer);
		createBg.AddComponent<BackgroundMove>();
		
		createBg.name = name;
		createBg.transform.position = new Vector3(0, 0, depth);
		// Each background gets its own material instance, so each one keeps its own texture and
		// color.
		createBg.renderer.sharedMaterial = Object.Instantiate(Resources.Load("Default2DPropMaterial")) as Material;
		createBg.renderer.sharedMaterial.mainTexture = texture;
		createBg.renderer.sharedMaterial.color = new Color(1,1,1,1);
		
		// The final z is 200 + depth: depth 5 gives z 205.
		createBg.transform.position = new Vector3(0, 0, 200 + createBg.transform.position.z);
		createBg.transform.rotation = Quaternion.Euler(new Vector3(90, 180, 0));
		
		GameObject layerPropMother = FindMotherInSet(MainSetName, BackgroundsMotherName);
		createBg.transform.parent = layerPropMother.transform;

		return createBg;
	}

	/// <summary>
	/// Creates a light
	/// </summary>
	/// <returns>
	/// Light game object.
	/// </returns>
	/// <param name='layer'>
	/// Light layer.
	/// </param>
	public static GameObject CreateLight(string layer) {
		GameObject createLight = new GameObject();
		createLight.name = "Light";
		createLight.AddComponent<Light>();

		createLight.AddComponent<EntityComponent>();
		createLight.GetComponent<EntityComponent>().Id = MynosIdManager.RetrieveNextComponentId();

		createLight.layer = LayerMask.NameToLayer(layer);
		// The light affects only objects in its own layer.
		createLight.light.cullingMask = 1 << createLight.layer;

		GameObject lightMother = FindMotherInSet(MainSetName, LightMotherName);
		createLight.transform.parent = lightMother.transform;

		return createLight;
	}

	/// <summary>
	/// Finds the set.
	/// </summary>
	/// <returns>
	/// The set.
	/// </returns>
	/// <param name='setName'>
	/// Set name.
	/// </param>
	public static GameObject FindSet(string setName) {
		// GameObject.Find returns only active objects. An inactive set is not found, and a second
		// one with the same name is created.
		GameObject searchedSet = GameObject.Find(setName);
		if(searchedSet == null) {
			searchedSet = new GameObject();
			searchedSet.name = setName;
			searchedSet.AddComponent<EntityComponent>();
			searchedSet.GetComponent<EntityComponent>().Id = MynosIdManager.RetrieveNextComponentId();
		}

		return searchedSet;
	}

	/// <summary>
	/// Finds a mother in a specific set (in mutual exclusive gameobjects parents)
	/// </summary>
	/// <returns>
	/// The mother.
	/// </returns>
	/// <param name='setName'>
	/// Set name.
	/// </param>
	/// <param name='motherName'>
	/// Mother name.
	/// </param>
	public static GameObject FindMotherInSet(string setName, string motherName) {
		GameObject motherGameObject = null;
		GameObject setToSearchIn = FindSet(setName);
		// Only direct children are searched. If several share the name, the last one wins.
		foreach(Transform tf in setToSearchIn.transform) {
			if(tf.gameObject.name.Equals(motherName)) {
				motherGameObject = tf.gameObject;
			}
		}

		if(motherGameObject == null) {
			// Unlike sets, mothers get no EntityComponent.
			motherGameObject = new GameObject();
			motherGameObject.name = motherName;
			motherGameObject.transform.parent = setToSearchIn.transform;
		}

		return motherGameObject;
	}

	/// <summary>
	/// Creates a GUI text.
	/// </summary>
	/// <returns>
	/// GUI text gameobject
	/// </returns>
	public static GameObject CreateGuiText() {
		GameObject createText = new GameObject();
		createText.name = "GUI Text";
		createText.layer = LayerMask.NameToLayer("UI");
		createText.AddComponent<GUIText>();

		createText.AddComponent<EntityComponent>();
		createText.GetComponent<EntityComponent>().Id = MynosIdManager.RetrieveNextComponentId();

		createText.AddComponent<GuiTextCorrection>();

		createText.guiText.text = "Hi there!";
		createText.guiText.font = new Font();
		// GUIText positions are viewport coordinates, so (0.5, 0.5) is the screen center. The text
		// is not parented into any set.
		createText.transform.position = new Vector3(.5f, .5f, 0);

		return createText;
	}
}
