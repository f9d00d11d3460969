/*
 * Paged horizontal drag for a UI list. While dragging, the first grandchild (root) follows the
 * pointer. On release, root snaps to a page spaced 700 local units apart, and a white dot moves
 * onto that page's marker. The marker row is chosen by this object's own name in Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SelectItemRootManager : MonoBehaviour, IDragHandler, IEndDragHandler {
    public Camera UICamera;

    private float posx;
    private float PreviousRootPosition;
    private float time;
    private int CurrentPageIndex;

    private Transform root;
    private Transform pointRoot;
    private Transform pointRootWhite;

    // Use this for initialization
    void Start () {
        root = transform.GetChild(0).GetChild(0);
        if (transform.name=="结局Root") {
            pointRoot = transform.parent.Find("结局页小点");
        }
        else if (transform.name=="道具Root") {
            pointRoot = transform.parent.Find("道具页小点");
        }
        pointRootWhite = pointRoot.Find("白点");
    }
	
    public void OnDrag(PointerEventData eventData) {
        // posx of 0 means no drag is in progress. The first OnDrag records the start x, the time
        // and root's position, and MoveX resets posx to 0.
        if (posx==0){
            posx=UICamera.ScreenToWorldPoint(Input.mousePosition).x;
            time=Time.time;
            PreviousRootPosition=root.position.x;
        } else{
            root.position+=new Vector3(UICamera.ScreenToWorldPoint(Input.mousePosition).x-posx,0,0);
            posx=UICamera.ScreenToWorldPoint(Input.mousePosition).x;
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        // A release counts as a page flick only if it took from 0.05 s to under 1 s and moved root
        // more than 0.8 world units. Any other release snaps back to the current page.
        if ( Time.time-time>=1 || Time.time-time<0.05f  || Mathf.Abs(root.position.x-PreviousRootPosition)<=0.8f ){
            MoveX();
            return;
        }
        // Moving left goes to the next page and moving right to the previous one, clamped to the
        // child count. For example, 0.4 s and 1.2 units left from page 0 lands on page 1.
        if (root.position.x -PreviousRootPosition<0){
            if (CurrentPageIndex<root.childCount-1) {
                CurrentPageIndex++;
            }
            MoveX();
            return;
        }else{
            if (CurrentPageIndex>0) {
                CurrentPageIndex--;
            }
            MoveX();
            return;
        }
    }
    private void MoveX() {
        // Page n sits at local x = -700·n, so index 2 tweens to -1400 over 0.3 s.
        root.DOLocalMoveX(CurrentPageIndex*(-700), 0.3f);
        pointRootWhite.position=pointRoot.GetChild(CurrentPageIndex).position;
        posx=0;
    }
}
