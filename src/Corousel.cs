using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Horizontal image slider driven by drags in a vertical band of the screen, with the current page
/// enlarged.
/// </summary>
public class Corousel : MonoBehaviour
{
    //Array of images used in the image slider
    public RectTransform[] introImages;

    float wide;
    private float mousePositionStartX;
    private float mousePositionEndX;
    float dragAmount;
    float screenPosition;
    float lastScreenPosition;
    float lerpTimer;
    float lerpPage;

    //int that represents the current image that is being viewed
    public int pageCount = 1;
    public string side = string.Empty;

    //int for the amount of swipe needed before moving between images
    public int swipeThrustHold = 30;
    public int spaceBetweenProfileImages = 30;
    private bool canSwipe;

    private void Start()
    {
        wide = introImages[0].sizeDelta.x;
    }

    private void Update()
    {
        lerpTimer += Time.deltaTime;
        // Animation runs for a third of a second; lerpTimer times 3 goes from 0 to 1 over that
        // span.
        if (lerpTimer < 0.333)
        {
            screenPosition = Mathf.Lerp(lastScreenPosition, lerpPage * -1, lerpTimer * 3); // animation speed

            lastScreenPosition = screenPosition;
        }

        if (Input.GetMouseButtonDown(0)) // Check for mouse down
        {
            // A drag starts only when the press is between 61.73% and 91% of the screen height.
            if (Input.mousePosition.y > Screen.height * 0.6173f & Input.mousePosition.y < Screen.height * 0.91f)
            {
                canSwipe = true;
                mousePositionStartX = Input.mousePosition.x; // get the mouse position down
            }
        }

        if (Input.GetMouseButton(0) && canSwipe) // Check if mouse button is being held down
        {
            mousePositionEndX = Input.mousePosition.x; // Get the final mouse position held down to while moving
            dragAmount = mousePositionEndX - mousePositionStartX; // Calculates how much you have swiped in the game world
            screenPosition = lastScreenPosition + dragAmount; // moves around the images depending on the swipe amount
        }

        // Once the drag passes the threshold a page change is handled, and canSwipe stays false
        // until the next press.
        if (Mathf.Abs(dragAmount) > swipeThrustHold && canSwipe) // Check the amount required to have been swiped
        {
            canSwipe = false;
            lastScreenPosition = screenPosition; // Resets the lastScreenPostion to the current

            // Checks which way that the page should be moved if the swipe amount is correct
            if (pageCount < introImages.Length)
            {
                OnSwipeComplete();
            }
            else if (pageCount == introImages.Length & dragAmount < 0)
            {
                lerpTimer = 0;
            }
            else if (pageCount == introImages.Length & dragAmount > 0)
            {
                OnSwipeComplete();
            }
        }

        if (Input.GetMouseButtonUp(0) && Mathf.Abs(dragAmount) < swipeThrustHold) // Triggers when mouse button is up
        {
            lerpTimer = 0; // timer set to zero
        }

        for (int i = 0; i < introImages.Length; i++)
        {
            // Each image is offset by width plus spacing times its index from the current scroll
            // position.
            introImages[i].anchoredPosition = new Vector2(screenPosition + (wide + spaceBetweenProfileImages) * i, 0f);

            // The enlarged page depends on the last swipe direction, which is why side is tracked
            // along with pageCount.
            if (side == "right")
            {
                if (i == pageCount - 1)
                {
                    introImages[i].localScale = Vector3.Lerp(introImages[i].localScale, new Vector3(1.2f, 1.2f, 1.2f),
                        Time.deltaTime * 5);
                }
                else
                {
                    introImages[i].localScale = Vector3.Lerp(introImages[i].localScale, new Vector3(0.7f, 0.7f, 0.7f),
                        Time.deltaTime * 5);
                }
            }
            else
            {
                if (i == pageCount)
                {
                    introImages[i].localScale = Vector3.Lerp(introImages[i].localScale, new Vector3(1.2f, 1.2f, 1.2f),
                        Time.deltaTime * 5);
                }
                else
                {
                    introImages[i].localScale = Vector3.Lerp(introImages[i].localScale, new Vector3(0.7f, 0.7f, 0.7f),
                        Time.deltaTime * 5);
                }
            }
        }
    }

    /// <summary>
    /// Positive drag moves back one page and negative drag moves forward. Changing direction
    /// adjusts the count by one more step, so the enlarged index stays correct.
    /// </summary>
    void OnSwipeComplete()
    {
        lastScreenPosition = screenPosition;
        // Decides if to go to the next page or not
        if (dragAmount > 0)
        {
            if (Mathf.Abs(dragAmount) > swipeThrustHold)
            {
                // Sets the timer back to zero to cause animation to occur
                if (pageCount == 0)
                {
                    lerpTimer = 0;
                    lerpPage = 0;
                }
                else
                {
                    if (side == "right") pageCount--;
                    side = "left";
                    // Changes the page Count
                    pageCount--;
                    // sets the timer back to zero to allow animation to run smoothly
                    lerpTimer = 0;
                    // Stops the page count from going into the negatives
                    if (pageCount < 0)
                    {
                        pageCount = 0;
                    }

                    // Except the next page to be the current page view
                    lerpPage = (wide + spaceBetweenProfileImages) * pageCount;
                }
            }
            else
            {
                lerpTimer = 0;
            }
        }

        if (dragAmount < 0)
        {
            if (Mathf.Abs(dragAmount) > swipeThrustHold)
            {
                // Sets the timer back to zero to cause animation to occur
                if (pageCount == introImages.Length)
                {
                    lerpTimer = 0;
                    lerpPage = (wide + spaceBetweenProfileImages) * introImages.Length - 1;
                }
                else
                {
                    if (side == "left") pageCount++;
                    side = "right";
                    lerpTimer = 0;
                    lerpPage = (wide + spaceBetweenProfileImages) * pageCount;
                    // Changes the page Count
                    pageCount++;
                }
            }
            else
            {
                lerpTimer = 0;
            }
        }
    }
}
