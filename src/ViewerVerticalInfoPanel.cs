/*
 * Mirrors the main viewer's info panel onto a second, vertical layout: each frame it copies the
 * title, header, description, audio button scale and visibility, and mode-button colours from the
 * referenced viewer. Nothing is written back, so all interaction state stays in Viewer.
 */
using UnityEngine;

public class ViewerVerticalInfoPanel : MonoBehaviour
{
    public Viewer viewer;
    
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UILabel descriptionHeaderLabel;
    public GameObject audioPlaybackButton;
    public UISprite modelBtnSprite;
    public UISprite sceneBtnSprite;
    
    private UIWidget modelBtnText, sceneBtnText;
    
    void Start()
    {
        // The text widgets are each mode button's first child, found the same way Viewer finds its
        // own.
        modelBtnText = modelBtnSprite.transform.GetChild(0).gameObject.GetComponent<UIWidget>();
        sceneBtnText = sceneBtnSprite.transform.GetChild(0).gameObject.GetComponent<UIWidget>();
    }
    
    void Update()
    {
        nameLabel.text = viewer.nameLabel.text;
        
        // The description is laid out again only when it changed, since resizing the collider and
        // resetting the scroll every frame would keep the text pinned at its start.
        if (descriptionLabel.text != viewer.descriptionLabel.text)
        {
            UIPanel parentPanel = descriptionLabel.transform.parent.GetComponent<UIPanel>();
            UIDraggablePanel panelDrag = parentPanel.GetComponent<UIDraggablePanel>();
            BoxCollider labelBox = descriptionLabel.GetComponent<BoxCollider>();
            descriptionLabel.text = viewer.descriptionLabel.text;
            labelBox.size = new Vector3(descriptionLabel.width, descriptionLabel.height, 0);
            labelBox.center = new Vector3(descriptionLabel.width / 2, -descriptionLabel.height / 2, 0);
            panelDrag.ResetPosition();
        }
        
        descriptionHeaderLabel.text = viewer.descriptionHeaderLabel.text;
        
        audioPlaybackButton.transform.localScale = viewer.audioPlaybackButton.transform.localScale;
        audioPlaybackButton.SetActive(viewer.audioPlaybackButton.activeSelf);
        
        modelBtnSprite.color = viewer.modelBtnSprite.color;
        sceneBtnSprite.color = viewer.sceneBtnSprite.color;
        modelBtnText.color = viewer.modelBtnText.color;
        sceneBtnText.color = viewer.sceneBtnText.color;
    }
}
