/*
 * Shows localized error popups inside this list, at most one per parent object, and animates them
 * with the TBPopupTweener on the same object. ShowError waits until no tween is running. It then
 * either changes the text of the error already under that parent or creates a new error and slides
 * it open. ClearError and ClearErrors start close transitions, and the tweener's close-finished
 * callback removes each closed error from the list and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.seldelix.reader.presentation.popup;

[RequireComponent(typeof(TBPopupTweener))]
public class UIContent : MonoBehaviour {
    public UIWidget Container;
    public List<GameObject> Entries;
    public GameObject Anchor;

    public TBPopupError ErrorPrefab;

    private List<TBPopupError> errors = new List<TBPopupError>();

    private TBPopupTweener tweener;

    public void ShowError (GameObject parent, LocaKey errorText) {
        if (tweener == null) {
            tweener = GetComponent<TBPopupTweener>();
        }
        StartCoroutine(WaitForTweenFinish(parent, errorText));
    }

    IEnumerator WaitForTweenFinish (GameObject parent, LocaKey errorText) {
        while (tweener.IsTweening()) {
            yield return new WaitForEndOfFrame();
        }

        // Errors are matched by parent, so a second ShowError for the same parent only swaps the
        // localization key instead of creating another error.
        var error = errors.FirstOrDefault(x => x.transform.parent.gameObject == parent);

        if (error != null) {
            error.ErrorLoca.LocaKey = errorText;
        }
        else {
            CreateNewError(parent, errorText);
        }
    }

    private void CreateNewError(GameObject parent, LocaKey errorText) {
        var error = (TBPopupError)Instantiate(ErrorPrefab);
        error.transform.parent = parent.transform;
        error.transform.localPosition = new Vector3(0, 0, 0);
        // Starting inactive makes the tweener pick the open direction, and the tweener activates
        // the error when the open tween finishes.
        error.gameObject.SetActive(false);

        error.ErrorLoca.LocaKey = errorText;
        error.transform.localScale = Vector3.one;
        error.TweenTime = 0.25f;

        tweener.StartTransition(parent, this, error, error.TweenTime);
        tweener.OnCloseTweenFinished += DestroyError;
        errors.Add(error);
    }

    public void ClearErrors () {
        foreach (TBPopupError error in errors) {
            // Every listed error is active, so the tweener treats each call as a close; calls made
            // while a transition runs are queued by the tweener.
            GetComponent<TBPopupTweener>().StartTransition(error.transform.parent.gameObject, this, error, 0.25f);
        }
    }

    public void ClearError (GameObject parent) {
        var error = errors.FirstOrDefault(x => x.transform.parent.gameObject == parent);
        if (error != null) {
            GetComponent<TBPopupTweener>().StartTransition(error.transform.parent.gameObject, this, error, 0.25f);
        }
    }

    void DestroyError (TBPopupTweenContent tweenContent) {

        // The tweener reports every close it finishes, so content that is not an error is ignored.
        var error = tweenContent as TBPopupError;
        if (error == null) {
            return;
        }

        errors.Remove(error);
        Destroy(error.gameObject);
    }
}
