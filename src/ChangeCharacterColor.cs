/*
 * Lets the player cycle a character through four kit color sets with buttons or a horizontal
 * swipe. NextColor and PrevColor wrap colorIndex through 0 to 3 and call SetColor(int). That
 * method takes sets 0 and 1 from teamDefinition, computes sets 2 and 3 from it, and applies the
 * chosen set to the character's materials through the static overload. The scroll indicators then
 * show the current page out of four.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeCharacterColor : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public GameEngineAnimatedCharacter character;
    public GameEngineScrollIndicators scrollIndicators;
    protected bool fastSwipeTimer;
    protected int fastSwipeCounter;
    public int fastSwipeThreshold = 10;
    protected int fastSwipeTarget = 10;
    protected bool fastSwipe;
    protected bool startDrag = true;
    protected int pageOnDragStart = 0;
    protected Vector3 positionOnDragStart = new Vector3();

    public int colorIndex = 0;
    public int teamColorIndex = 0;
    [HideInInspector]
    public TeamDefinition teamDefinition;
    public bool didDrag;

    public void SetColor(int index)
    {
        if (teamDefinition != null)
        {
            Color colPants = Color.black;
            Color colShirt = Color.black;
            Color colSocks = Color.black;
            if (index == 0)
            {
                colPants = teamDefinition.colPants1;
                colShirt = teamDefinition.colShirt1;
                colSocks = teamDefinition.colSocks1;
            }
            else if (index == 1)
            {
                colPants = teamDefinition.colPants2;
                colShirt = teamDefinition.colShirt2;
                colSocks = teamDefinition.colSocks2;
            }
            else if (index == 2)
            {
                teamDefinition.CalcAlternativeColor1(ref colPants, ref colShirt, ref colSocks);
            }
            else if (index == 3)
            {
                teamDefinition.CalcAlternativeColor2(ref colPants, ref colShirt, ref colSocks);
            }
            // An index outside 0 to 3 leaves all three colors black, which the static overload
            // turns into grays.
            SetColor(character, colPants, colShirt, colSocks, false);
        }
        scrollIndicators.SetPage(colorIndex, 4);
    }

    public static void SetColor(GameEngineAnimatedCharacter animatedCharacter, Color colPants, Color colShirt, Color colSocks, bool isGoalie)
    {
        // Shirt, pants and socks go to three consecutive material slots. These start at slot 1, or
        // at slot 2 for a goalie whose renderer has at least five materials.
        int index = (isGoalie && animatedCharacter.meshRenderer.materials.GetUpperBound(0) >= 4) ? 2 : 1;
        if (colShirt == Color.black) colShirt = new Color(0.3f, 0.3f, 0.3f);
        if (colPants == Color.black) colPants = new Color(0.2f, 0.2f, 0.2f);
        if (colSocks == Color.black) colSocks = new Color(0.3f, 0.3f, 0.3f);
        animatedCharacter.meshRenderer.materials[index].color = colShirt;
        animatedCharacter.meshRenderer.materials[index + 1].color = colPants;
        animatedCharacter.meshRenderer.materials[index + 2].color = colSocks;
    }

    public void Awake()
    {
        scrollIndicators.SetPage(0, 4);
    }

    public void NextColor()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        colorIndex++;

        if (colorIndex == 4)
        {
            colorIndex = 0;
        }

        SetColor(colorIndex);
    }

    public void PrevColor()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        colorIndex--;

        if (colorIndex < 0)
        {
            colorIndex = 3;
        }

        SetColor(colorIndex);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        fastSwipeCounter = 0;
        fastSwipeTimer = true;

        positionOnDragStart = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The first drag event runs the begin logic itself. startDrag is set again in OnEndDrag,
        // so the next gesture does the same.
        if (startDrag)
        {
            OnBeginDrag(eventData);
            startDrag = false;
        }
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        startDrag = true;
        // This is positive when the pointer moved left, which selects the next color. For example,
        // a start x of 300 and an end x of 280 give 20, above the default threshold of 10.
        float dragDif = positionOnDragStart.x - eventData.position.x;

        fastSwipe = false;
        fastSwipeTimer = false;

        // A swipe counts only if it covers more than fastSwipeThreshold pixels and
        // fastSwipeCounter has not passed fastSwipeTarget; shorter drags change nothing.
        if (fastSwipeCounter <= fastSwipeTarget && Math.Abs(dragDif) > fastSwipeThreshold)
        {
            fastSwipe = true;
        }
        if (fastSwipe)
        {
            if (dragDif > 0)
            {
                NextColor();
            }
            else
            {
                PrevColor();
            }
        }


    }
}
