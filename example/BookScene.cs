/*
 * Builds the book-mode scene in code for a host to drive. The constructor registers a sound and
 * three placeholder toy prefabs, then passes Build to Host.Scene without calling it, so every
 * field stays null until Build has run. Build makes each object through Obj and Add, wires it into
 * the public fields of MainController, Options, TapMeBookMode, DigitalToyUI, the page's DataNode
 * and the Viewer, and keeps its own reference in a field so a caller can inspect or trigger it.
 */
using UnityEngine;

/// <summary>
/// The book-mode scene as the scene file holds it: the AR and UI cameras, the menus that
/// MainController switches, the options, the tap hints, the focus UI, one page target naming its toy,
/// and the viewer with its labels, panels and pivot. Prefabs are blank placeholders.
/// </summary>
public class BookScene {
	public const string Toy = "Stegosaurus";

	public Camera arCamera, uiCamera;
	public MainController main;
	public GameObject pauseMenu, trackingMenu, resetButton, labelsButton, arCull;
	public Options options;
	public TapMeBookMode tapMe;
	public DigitalToyUI toyUI;
	public ImageTargetBehaviour pageTarget;
	public DataNode page;
	public Viewer viewer;

	/// <summary>
	/// Creates a named object under parent, or at the root when parent is null; with active false
	/// it starts inactive, and children added under it later stay inactive in the hierarchy.
	/// </summary>
	public static GameObject Obj(string name, Transform parent = null, bool active = true) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component {
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>A blank prefab registered with Resources.</summary>
	public static GameObject Placeholder(string path) {
		// The prefab takes the path's last segment as its name, so "_Viewer_Platter/Stegosaurus"
		// gives "Stegosaurus". A path with no slash gives LastIndexOf -1, and so the whole path.
		// The three toy prefabs therefore share one name and differ only in the path they are
		// registered under.
		GameObject prefab = Host.Prefab(path.Substring(path.LastIndexOf('/') + 1));
		prefab.AddComponent<MeshRenderer>();
		Host.Register(path, prefab);
		return prefab;
	}

	public BookScene() {
		Host.Register("TrackingBoop", Host.Sound("TrackingBoop", 0.5f));
		Placeholder("_Page_Toy/" + Toy);
		Placeholder("_Viewer_Toy/" + Toy);
		Placeholder("_Viewer_Platter/" + Toy);
		Host.Scene(Build);
	}

	void Build() {
		Add<UIRoot>("UI Root");
		uiCamera = Add<Camera>("UI Camera");
		uiCamera.gameObject.AddComponent<UICamera>();
		// The UI camera looks away from the book, so its rays meet only UI colliders.
		uiCamera.transform.rotation = Quaternion.Euler(0, 180, 0);
		arCamera = Add<Camera>("AR Camera");
		arCamera.tag = "MainCamera";

		main = Add<MainController>("Main Controller");
		main.shadowLight = Add<Light>("Shadow Light").gameObject;
		main.menu_Pause = pauseMenu = Obj("Pause Menu");
		// Starts inactive, so the reset and labels buttons parented to it are inactive in the
		// hierarchy until it is switched on.
		main.menu_Tracking = trackingMenu = Obj("Tracking Menu", null, false);
		main.resetAnimButton = resetButton = Obj("Reset Button", trackingMenu.transform);
		main.toggleLabelsButton = labelsButton = Obj("Labels Button", trackingMenu.transform);
		main.arCull = arCull = Obj("AR Cull");

		options = Add<Options>("Options");
		options.shadowsToggle = Add<UIToggle>("Shadows", options.transform);
		options.questionCountLabel = Add<UILabel>("Question Count", options.transform);

		tapMe = Add<TapMeBookMode>("Tap Hints");
		tapMe.coverTapMe = Obj("Cover Hint", tapMe.transform);
		tapMe.bookTapMes = new[] { Obj("Book Hint", tapMe.transform) };
		tapMe.digitalToyTapMes = new[] { Obj("Toy Hint", tapMe.transform) };

		toyUI = Add<DigitalToyUI>("Digital Toy UI");
		toyUI.gameObject.AddComponent<AudioSource>();
		toyUI.ground = Obj("Ground");
		toyUI.ground.AddComponent<MeshRenderer>();
		toyUI.soloUI = Obj("Solo UI", toyUI.transform);
		toyUI.focusUI = Obj("Focus UI", toyUI.transform);
		toyUI.selectedToyLabel = Add<UILabel>("Selected Toy", toyUI.transform);
		toyUI.focusHereText = Add<UILabel>("Focus Here", toyUI.transform);
		toyUI.focusHereText.text = "Tap the [OBJECT] to focus";

		pageTarget = Add<ImageTargetBehaviour>("Page 1");
		pageTarget.TrackableName = "page_01";
		// The AR camera sits at the origin looking along +z, so the page 20 units ahead lies in
		// its view. The thin 10 by 10 box collider gives rays cast toward the page something to
		// hit.
		pageTarget.transform.position = new Vector3(0, 0, 20);
		pageTarget.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 0.1f);
		page = pageTarget.gameObject.AddComponent<DataNode>();
		// The chained assignment sets all three prefab names and the title to Toy, the same name
		// the placeholder prefabs take from their paths.
		page.spawnPrefab = page.modelPrefab = page.scenePrefab = page.title = Toy;
		page.nodeInfo = new NodeInfo { category = "Dinosaurs", subCategory = Toy };
		Obj("TapMe", pageTarget.transform);

		viewer = BuildViewer();
		// MainController gets the viewer's object, which BuildViewer leaves inactive.
		main.menu_Viewer = viewer.gameObject;
	}

	/// <summary>The viewer starts hidden; its model pivot stands apart from it.</summary>
	static Viewer BuildViewer() {
		Viewer v = Obj("Viewer", null, false).AddComponent<Viewer>();
		v.gameObject.AddComponent<AudioSource>();
		Transform t = v.transform;
		v.nameLabel = Add<UILabel>("Name", t);
		UIPanel description = Add<UIPanel>("Description Panel", t);
		description.gameObject.AddComponent<UIDraggablePanel>();
		v.descriptionLabel = Add<UILabel>("Description", description.transform);
		v.descriptionLabel.gameObject.AddComponent<BoxCollider>();
		v.descriptionHeaderLabel = Add<UILabel>("Description Header", t);
		v.audioPlaybackButton = Obj("Narration Button", t);
		Add<UISprite>("Background", v.audioPlaybackButton.transform);
		v.modelBtnSprite = Tab("Model Tab", t);
		v.sceneBtnSprite = Tab("Scene Tab", t);
		v.modelBtnSprite_Vert = Obj("Model Tab Vertical", t);
		v.sceneBtnSprite_Vert = Obj("Scene Tab Vertical", t);
		v.videoBtnSprite = new[] { Obj("Video Tab", t) };
		v.labelToggleButtons = new[] { Obj("Labels Toggle", t) };
		v.infoPanels = Obj("Info Panels", t);
		v.bgPanel = Obj("Background Panel", t);
		// The camera panel starts inactive, while the other panels start active.
		v.camPanel = Obj("Camera Panel", t, false);
		v.objectPivot = Add<PositionByScreen>("Viewer Pivot").transform;
		// The pivot is a root object rather than a child of the viewer. It is placed 1000 units
		// below the origin, away from the page and both cameras.
		v.objectPivot.position = new Vector3(0, -1000, 0);
		return v;
	}

	static UISprite Tab(string name, Transform parent) {
		// Each tab is a sprite that also carries PositionByScreen and ResizeByScreen, with a child
		// label named Text.
		UISprite tab = Add<UISprite>(name, parent);
		tab.gameObject.AddComponent<PositionByScreen>();
		tab.gameObject.AddComponent<ResizeByScreen>();
		Add<UILabel>("Text", tab.transform);
		return tab;
	}
}
