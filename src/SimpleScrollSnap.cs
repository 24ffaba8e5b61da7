using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Centres the list on the element nearest the centre marker, or on a target picked by GoToElement
/// while listing is set.
/// </summary>
public class SimpleScrollSnap : MonoBehaviour
{
    public RectTransform panel;
    public GameObject[] elements;
    public RectTransform center;

    private float[] distance;
    private float[] distanceAbs;
    private float[] distReposition;
    private bool dragging = false;
    private bool listing = false;
    private int minElementNum;
    private int targetElementNum;
    private int activeElementNum;
    private int targetElementItemIndex;
    private int bttnLenght;
    private float healthSliderValue;
    private float speedSliderValue;
    private float damageSliderValue;
    private float minDistance;
    private RectTransform centerTransform;

    private float newY;
    private Vector2 newPosition;




    /// <summary>
    /// The element count is read once here, so swapping the elements array after Awake leaves the
    /// distance arrays the wrong size.
    /// </summary>
    void Awake()
    {
        // See how many buttons we are receiving, for the calculations
        bttnLenght = this.elements.Length;

        this.centerTransform = center.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The arrays are rebuilt on every enable because OnDisable nulls them; Update depends on them
    /// being present.
    /// </summary>
    void OnEnable()
    {
        // Initialize the array what holds distances
        this.distance = new float[this.bttnLenght];
        this.distanceAbs = new float[this.bttnLenght];
        this.distReposition = new float[this.bttnLenght];


        this.SnapProcess();

        this.listing = false;
        this.dragging = false;
    }

    public void SnapProcess()
    {
    }


    void OnDisable()
    {
        this.listing = false;
        this.dragging = false;
        this.distance = null;
        this.distanceAbs = null;
        this.distReposition = null;

    }

    void Update()
    {

        for ( int i = 0; i < this.elements.Length; i++ )
        {

            this.distReposition[i] = this.centerTransform.position.y - this.elements[i].GetComponent<RectTransform>().position.y;


            this.distanceAbs[i] = this.centerTransform.position.y - this.elements[i].transform.position.y;


            this.distance[i] = Mathf.Abs( this.distReposition[i] );

        }

        // With an empty elements array this has nothing to compare, so at least one element is
        // needed.
        this.minDistance = Mathf.Min( this.distance );

        // On equal distances the later index wins, since the loop keeps overwriting.
        for ( int a = 0; a < this.elements.Length; a++ )
        {
            if ( this.minDistance == this.distance[a] )
            {
                this.minElementNum = a;
            }
        }

        // While listing, the target set by GoToElement holds instead of following the nearest
        // element.
        if ( !this.listing )
        {
            this.targetElementNum = this.minElementNum;
        }


        print( this.elements[this.targetElementNum].GetComponent<RectTransform>().anchoredPosition.y + "     " + this.panel.anchoredPosition.y );


        // If user is not holding the finger on buttons, calculate if snapping is needed
        if ( !this.dragging )
        {
            LerpToBtn( this.elements[this.targetElementNum].GetComponent<RectTransform>().anchoredPosition.y );
        }
    }

    private void LerpToBtn( float position )
    {
        // Eases a fixed share of the gap each frame, 20 times deltaTime; at 60 fps that is about a
        // third of the gap.
        this.newY = Mathf.Lerp( this.panel.anchoredPosition.y, position, Time.deltaTime * 20f );
        this.newPosition = new Vector2( this.panel.anchoredPosition.x, this.newY );
        this.panel.anchoredPosition = this.newPosition;

        // If target btton is not the same that close to .. Update the list
        if ( this.activeElementNum != this.targetElementNum )
        {
            this.activeElementNum = this.targetElementNum;
            this.SnapProcess();
        }
    }

    public void IsDragging( bool drag )
    {
        // Are we using drag function with ex. mouse or finger
        if ( drag )
        {
            // A drag takes control back from stepping, so snapping returns to the nearest element
            // once the drag ends.
            this.listing = false;

        }

        this.dragging = drag;
    }



    // Go To next or last element
    public void GoToElement( int changePosCount )
    {
        this.listing = true;
        // Steps from the nearest element, not from the current target, so repeated calls before
        // the list moves land on the same element.
        int elementNum = this.minElementNum + changePosCount;

        // Wrapping jumps to the far end for any overshoot, so a step of -2 from index 0 also lands
        // on the last element.
        if ( elementNum < 0 ) // If we cross to first element, continue from the last element
            elementNum = this.elements.Length - 1;

        if ( elementNum > this.elements.Length - 1 ) // If we cross to last element, continue from the first element
            elementNum = 0;

        // Update the selected element number
        this.targetElementNum = elementNum;

    }

}
