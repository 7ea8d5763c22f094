/*
 * Drives the look, sounds and events of one menu entry as the pointer hovers over it, leaves it,
 * presses it and enters it. By default the item only reports mouse events to HopikoMenu.menu,
 * which then calls Select, Deselect or EnterItem. With independantlySelectable set, the item
 * selects, deselects and enters itself. Each look change goes through ChangeColor, ChangeSprite
 * and the two child colour helpers, and each helper is gated by its own inspector flag. Entering
 * nudges the item by moveItemOnDown, waits a quarter second, fires onEntered and then moves the
 * item back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectableMenuItem : MonoBehaviour
{
    private Button button;
    private Image image;
    public bool changeColorOnStatusChange = true;
    public Color unselectedColor = Color.clear;
    public Color hoverColor = Color.gray;
    public Color selectedColor = Color.white;
    private RectTransform rectTransform;

    private bool selected;
    /// <summary>
    /// True while the pointer is over the item; OnMouseExit and DeselectMouse clear it.
    /// </summary>
    private bool mouseHoveredWithinBounds;
    /// <summary>
    /// Update sets this when the pointer moves while hovering, and consumes it on the following
    /// frame.
    /// </summary>
    private bool mouseMovedWithinBounds;
    public bool selectOnHover;
    /// <summary>
    /// When true, the item handles its own selecting and entering instead of going through
    /// HopikoMenu.menu.
    /// </summary>
    public bool independantlySelectable;
    private bool itemUnlocked = true;

    public bool changeSpriteOnStatusChange;
    public Sprite unselectedSprite;
    public Sprite hoverSprite;
    public Sprite selectedSprite;

    public bool changeChildTextColorOnStatusChange;
    public Color childTextUnselectedColor = Color.clear;
    public Color childTextHoverColor = Color.gray;
    public Color childTextSelectedColor = Color.white;
    private Text[] childText;

    public bool changeChildImageColorOnStatusChange;
    public Color childImageUnselectedColor = Color.clear;
    public Color childImageHoverColor = Color.gray;
    public Color childImageSelectedColor = Color.white;
    public Image[] childImages;

    public string audioOnHover = string.Empty;
    public string audioOnSelect = string.Empty;

    public Vector3 moveItemOnDown;
    /// <summary>
    /// Guards the moveItemOnDown offset so it is applied once, until the entering coroutine undoes
    /// it.
    /// </summary>
    bool itemMovedDown = false;
    public string audioOnItemDown = string.Empty;
    public string audioOnItemUp = string.Empty;

    public UnityEvent onEntered;
    public UnityEvent onSelected;

    void Awake()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        childText = GetComponentsInChildren<Text>();
        // An inspector-filled childImages array is kept, and only an empty one is filled here.
        // GetComponentsInChildren also returns components on this object itself, which the child
        // colour helpers skip.
        if (childImages.Length == 0)
            childImages = GetComponentsInChildren<Image>();
    }

    private void Update()
    {
        // Movement flagged on the previous frame is consumed here. HopikoMenu.menu.MouseMoved
        // therefore fires one frame after the pointer moved over a hover-selecting item.
        if(mouseMovedWithinBounds)
        {
            mouseMovedWithinBounds = false;
            if (selectOnHover && mouseHoveredWithinBounds && !independantlySelectable)
                HopikoMenu.menu.MouseMoved(this);
        }

        if (mouseHoveredWithinBounds)
        {
            if(InputController.MouseMoved)
                mouseMovedWithinBounds = true;
            // Reapplies the hover look whenever the image colour has drifted from hoverColor while
            // the pointer is over an unselected item, for example after RefreshColor.
            if (!selected && !selectOnHover && image.color != hoverColor)
            {
                ChangeColor(hoverColor);
                ChangeSprite(hoverSprite);
                ChangeChildTextColor(childTextHoverColor);
                ChangeChildImageColor(childImageHoverColor);
            }
        }
    }

    public Button UiButton
    {
        get { return button; }
    }

    public void Select()
    {
        selected = true;
        ChangeColor(selectedColor);
        ChangeSprite(selectedSprite);
        ChangeChildTextColor(childTextSelectedColor);
        ChangeChildImageColor(childImageSelectedColor);
        if (!string.IsNullOrEmpty(audioOnSelect))
            AudioManager.PlayClip(audioOnSelect);
        onSelected.Invoke();
    }

    public void Deselect()
    {
        selected = false;
        ChangeColor(unselectedColor);
        ChangeSprite(unselectedSprite);
        ChangeChildTextColor(childTextUnselectedColor);
        ChangeChildImageColor(childImageUnselectedColor);
        // Also clears both hover flags, so Update stops reporting movement until the next
        // OnMouseEnter.
        DeselectMouse();
    }

    public void DeselectMouse()
    {
        mouseHoveredWithinBounds = false;
        mouseMovedWithinBounds = false;
    }

    public void Deactivate()
    {
        // Lets the menu release a selected item before the item is hidden.
        if (selected)
            HopikoMenu.menu.MouseExit(this);
        gameObject.SetActive(false);
    }

    public void OnMouseEnter()
    {
        // A locked item ignores hover entirely, including the hover sound.
        if (!Unlocked) return;
        mouseHoveredWithinBounds = true;

        if (selectOnHover)
        {
            if (!independantlySelectable)
                HopikoMenu.menu.MouseEnter(this);
            else
                Select();
        }
        else if (!selected)
        {
            ChangeColor(hoverColor);
            ChangeSprite(hoverSprite);
            ChangeChildTextColor(childTextHoverColor);
            ChangeChildImageColor(childImageHoverColor);
        }

        if (!string.IsNullOrEmpty(audioOnHover))
            AudioManager.PlayClip(audioOnHover);
    }

    public void OnMouseExit()
    {
        if (!Unlocked) return;
        mouseHoveredWithinBounds = false;

        if (selectOnHover)
        {
            if (!independantlySelectable)
                HopikoMenu.menu.MouseExit(this);
            else
                Deselect();
        }
        else if (!selected)
        {
            ChangeColor(unselectedColor);
            ChangeSprite(unselectedSprite);
            ChangeChildTextColor(childTextUnselectedColor);
            ChangeChildImageColor(childImageUnselectedColor);
        }
    }

    public void OnMouseDown()
    {
        // Presses are dropped while the item is locked or while the menu has its input override
        // set.
        if (!Unlocked || HopikoMenu.menu.InputLockedOverride) return;

        if (!independantlySelectable)
            HopikoMenu.menu.MouseDown(this);
        else
            EnterItem();
    }

    public void EnterItem()
    {
        if (!Unlocked) return;

        if (!string.IsNullOrEmpty(audioOnItemDown)) AudioManager.PlayClip(audioOnItemDown);

        // itemMovedDown stops repeated entering during the quarter-second wait from stacking the
        // offset. For example, an offset of (0, -5, 0) moves the item 5 units down once, and the
        // coroutine moves it back.
        if(moveItemOnDown != Vector3.zero && !itemMovedDown)
        { 
            rectTransform.localPosition += moveItemOnDown;
            itemMovedDown = true;
        }

        StartCoroutine(EnterItemCoroutine());
    }

    IEnumerator EnterItemCoroutine()
    {
        // Hands the release sound to the menu before the wait starts.
        HopikoMenu.menu.AudioOnInputUp = audioOnItemUp;

        // WaitForSeconds follows Time.timeScale, so while Pause.IsPaused the wait is counted in
        // real seconds instead.
        if (!Pause.IsPaused) yield return new WaitForSeconds(0.25f);
        else yield return StartCoroutine(Helpers.WaitForRealSeconds(0.25f));

        onEntered.Invoke();

        // A self-selecting item drops its selected look once it has been entered.
        if (independantlySelectable)
            Deselect();

        if(moveItemOnDown != Vector3.zero && itemMovedDown)
        {
            rectTransform.localPosition -= moveItemOnDown;
            itemMovedDown = false;
        }
    }

    public bool Unlocked
    {
        get { return itemUnlocked; }
        // Locking also disables the Button component, so the button stops reacting as well.
        set { itemUnlocked = value; button.enabled = value; }
    }

    void ChangeColor(Color _color)
    {
        if (!changeColorOnStatusChange)
            return;
        image.color = _color;
    }

    void ChangeSprite(Sprite _sprite)
    {
        if (!changeSpriteOnStatusChange)
            return;
        image.sprite = _sprite;
    }

    void ChangeChildTextColor(Color _color)
    {
        if (!changeChildTextColorOnStatusChange)
            return;
        foreach (Text text in childText)
        {
            // Skips a Text on this object itself, so only true children are recoloured.
            if (text.gameObject == gameObject)
                continue;
            text.color = _color;
        }
    }

    void ChangeChildImageColor(Color _color)
    {
        if (!changeChildImageColorOnStatusChange)
            return;
        foreach (Image image in childImages)
        {
            if (image.gameObject == gameObject)
                continue;
            image.color = _color;
        }
    }

    public void ImageEnabled(bool enable)
    {
        image.enabled = enable;
    }

    /// <summary>
    /// Reapplies the selected or unselected look from the stored flag; the hover look is left to
    /// Update.
    /// </summary>
    public void RefreshColor()
    {
        if (selected)
        {
            ChangeColor(selectedColor);
            ChangeSprite(selectedSprite);
            ChangeChildTextColor(childTextSelectedColor);
            ChangeChildImageColor(childImageSelectedColor);
        }
        else
        {
            ChangeColor(unselectedColor);
            ChangeSprite(unselectedSprite);
            ChangeChildTextColor(childTextUnselectedColor);
            ChangeChildImageColor(childImageUnselectedColor);
        }
    }
}
