/*
 * Tracks whether VR mode is unlocked, either by scanning (the first frame VRTracking reports
 * tracking) or by an in-app purchase, and switches between the unlock prompt, tutorial and
 * unlock-acquired menus. OnEnable reads the scan unlock from PlayerPrefs and the purchase state
 * from IAPHandler, and it applies the purchased button layout on Viewer. Purchase and restore
 * attach a handler to IAPHandler just before the call, and the handler detaches itself on the
 * first result.
 */
using System.Security.Cryptography;
using UnityEngine;

public class VRTrackingAndUnlock : MonoBehaviour
{
    /// <summary>
    /// Static, so the state is shared across instances and scene loads.
    /// </summary>
    public static bool unlockedByScanning = false;
    public static bool unlockedByPurchase = false;

    public GameObject promptUnlockMenus;
    public GameObject tutorialMenu;
    public GameObject unlockAcquiredMenu;
    private GameObject bgCam;

    public GameObject[] destroyIfUnlocked;
    
    void OnEnable() {
        // Read back as MainController reads it: any saved value but "false" counts as unlocked.
        unlockedByScanning = PlayerPrefs.GetString("unlockedByScanning", "false") != "false";
        unlockedByPurchase = IAPHandler.IsProductUnlocked("dinobook_fullunlock");
        
        // The tutorial shows when either unlock is present, otherwise the unlock prompt; the
        // acquired menu always starts hidden.
        tutorialMenu.SetActive(unlockedByScanning || unlockedByPurchase);
        promptUnlockMenus.SetActive(!tutorialMenu.activeSelf);
        unlockAcquiredMenu.SetActive(false);
        
        if (unlockedByPurchase || unlockedByScanning) {
            foreach(GameObject go in destroyIfUnlocked) {
                // Each object is removed after a one-second delay rather than at once.
                Destroy(go,1f);
            }
        }

        // Purchased layout: wider buttons (0.17) at X 0.22 and 0.39, vertical buttons at Y 237 and
        // 156, and video buttons hidden.
        if (unlockedByPurchase) {
            Viewer.i.modelBtnSprite.GetComponent<PositionByScreen>().positionByX = 0.22f;
            Viewer.i.sceneBtnSprite.GetComponent<PositionByScreen>().positionByX = 0.39f;
            Viewer.i.modelBtnSprite.GetComponent<ResizeByScreen>().percentWidth = 0.17f;
            Viewer.i.sceneBtnSprite.GetComponent<ResizeByScreen>().percentWidth = 0.17f;

            Vector3 pos = Viewer.i.modelBtnSprite_Vert.transform.localPosition;
            pos.y = 237;
            Viewer.i.modelBtnSprite_Vert.transform.localPosition = pos;

            Vector3 pos1 = Viewer.i.sceneBtnSprite_Vert.transform.localPosition;
            pos1.y = 156;
            Viewer.i.sceneBtnSprite_Vert.transform.localPosition = pos1;

            foreach (GameObject go in Viewer.i.videoBtnSprite) {
                go.SetActive(false);
            }
        }
	}

    void Update() {
        // Looked up by name each frame until found. Once its clear flags are Depth, the inner
        // block does nothing more, so the camera moves 100 units up only when the flags change.
        if (bgCam == null) {
            bgCam = GameObject.Find("TextureBufferCamera");
        }

        if (bgCam != null) {
            if (bgCam.camera.clearFlags != CameraClearFlags.Depth) {
                bgCam.camera.clearFlags = CameraClearFlags.Depth;
                bgCam.transform.position = Vector3.up * 100;
            }
        }
        
        // Runs once, because UnlockViaScan sets the flag this check tests.
        if (!unlockedByScanning && VRTracking.isTracking) {
            UnlockViaScan();
        }
    }

    public void PromptDestoryIfUnlocked () {
        foreach (GameObject go in destroyIfUnlocked) {
            Destroy(go, 1f); 
        }
    }

    public void DestroyPurchaseScreens() {
        foreach (GameObject go in destroyIfUnlocked) {
            Destroy(go, 1f);
        }
    }

    void UnlockViaScan() {
        unlockedByScanning = true;
        // Stored as the string "true" in PlayerPrefs; OnEnable reads it back.
        PlayerPrefs.SetString("unlockedByScanning", "true");
        PlayerPrefs.Save();
        promptUnlockMenus.SetActive(false);
        tutorialMenu.SetActive(false);
        unlockAcquiredMenu.SetActive(true);
        
        
        // Scan layout: narrower buttons (0.13) at X 0.17 and 0.30, vertical buttons at Y 270 and
        // 204.02, and video buttons shown.
        Viewer.i.modelBtnSprite.GetComponent<PositionByScreen>().positionByX = 0.17f;
        Viewer.i.sceneBtnSprite.GetComponent<PositionByScreen>().positionByX = 0.30f;
        Viewer.i.modelBtnSprite.GetComponent<ResizeByScreen>().percentWidth = 0.13f;
        Viewer.i.sceneBtnSprite.GetComponent<ResizeByScreen>().percentWidth = 0.13f;

        Vector3 pos = Viewer.i.modelBtnSprite_Vert.transform.localPosition;
        pos.y = 270;
        Viewer.i.modelBtnSprite_Vert.transform.localPosition = pos;

        Vector3 pos1 = Viewer.i.sceneBtnSprite_Vert.transform.localPosition;
        pos1.y = 204.02f;
        Viewer.i.sceneBtnSprite_Vert.transform.localPosition = pos1;

        foreach(GameObject go in Viewer.i.videoBtnSprite) {
            go.SetActive(true);
        }
    }

    public void BuyVRMode () {
        // Subscribed before the purchase starts so the result is caught; the handler detaches on
        // its first call, whether it succeeded or not.
        IAPHandler.OnPurchaseFinished += HandleIAPHandlerOnPurchaseFinished;
        IAPHandler.MakePurchase(IAPHandler.FULL_UNLOCK);
    }

    public void RestorePurchases()
    {
        IAPHandler.OnRestoreFinished += HandleIAPHandlerOnRestoreFinished;
        IAPHandler.RestorePurchase(IAPHandler.FULL_UNLOCK);
    }
    
    
    private void HandleIAPHandlerOnRestoreFinished(bool wasSuccessful, string productID) {
        IAPHandler.OnRestoreFinished -= HandleIAPHandlerOnRestoreFinished;
        // Only a successful result for FULL_UNLOCK switches the menus.
        if (wasSuccessful && productID == IAPHandler.FULL_UNLOCK)
            PurchasedVR();
    }

    private void HandleIAPHandlerOnPurchaseFinished(bool wasSuccessful, string productID) {
        IAPHandler.OnPurchaseFinished -= HandleIAPHandlerOnPurchaseFinished;
        if (wasSuccessful && productID == IAPHandler.FULL_UNLOCK)
            PurchasedVR();
    }


    void PurchasedVR() {
        // Swaps menus only. unlockedByPurchase and the purchased button layout are set from
        // IAPHandler by OnEnable the next time it runs.
        promptUnlockMenus.SetActive(false);
        tutorialMenu.SetActive(false);
        unlockAcquiredMenu.SetActive(true);
    }
}
