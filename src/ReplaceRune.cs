/*
 * Acts as one square of the editor grid. The setters write their values to children: the sprite to
 * child 0's Image as an override and the property string to child 1's Text, so that child order is
 * required. Dragging over squares with the left button held paints them with the type, sprite or
 * property currently selected in LevelDataSpawner, and a click hands the square to
 * LevelDataSpawner.OnSquareSelected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ReplaceRune : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    private Sprite _mOverrideSpr;
    public Sprite mOverrideSprite
    {
        get
        {
            return _mOverrideSpr;
        }
        set
        {
            _mOverrideSpr = value;
            transform.GetChild(0).GetComponent<Image>().overrideSprite = value;
        }
    }

    private string _mSqPropsStr = "";
    public string mSqPropsStr
    {
        get
        {
            return _mSqPropsStr;
        }
        set
        {
            _mSqPropsStr = value;
            transform.GetChild(1).GetComponent<Text>().text = value;
        }
    }

    public SquareProps mProps;
    public int mTileID = 4;

    public int mX = -1;
    public int mY = -1;

    public void OnPointerEnter(PointerEventData eventData)
    {
        var lRuneSpr = LevelDataSpawner.GetSquareSelectedSprite();
        var lSquareProps = LevelDataSpawner.GetSquareSelectedModifier();

        // GetMouseButton(0) stays true while the left button is held, so entering squares during a
        // drag paints each one.
        if (Input.GetMouseButton(0) && lRuneSpr != null)
        {
            mTileID = LevelDataSpawner.GetSquareSelectedType();

            //if there is no sq props str, @ this point update the sprite, otherwise keep the sprite the same
            if (string.IsNullOrEmpty(lSquareProps))
            {
                mOverrideSprite = lRuneSpr;
                mSqPropsStr = "";
            }
            else
            {
                mSqPropsStr = lSquareProps;
            }
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        LevelDataSpawner.OnSquareSelected(this);
    }
}
