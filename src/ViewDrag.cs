using System;
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using UnityEngine;

/// <summary>
/// Pans the battlefield camera by dragging and, while an area effect waits for a target, places and
/// moves its selector.
/// </summary>
public class ViewDrag : MonoBehaviour
{
    private Vector3 hit_position = Vector3.zero;
    private Vector3 current_position = Vector3.zero;
    private Vector3 camera_position = Vector3.zero;
    private float _speed = 10f;
    private float y;

    public float XMin;
    public float XMax;
    private float _scrollDelta;

    public GameObject ButtonsPanel;

    public GameObject Middel;
    private GameScopeBase _gameScope;

    // The canvas is the root of the UI hierarchy.  
    public Canvas Canvas;

    // When the user presses the mouse button we create an instance of the prefab
    // and keep track of it so we can move it and eventually destroy it.
    [HideInInspector]
    public GameObject AreaSelector;

    private float _xMinAreaEffectDrag;
    private float _xMaxAreaEffectDrag;

    // This boolean is true when the user is holding the mouse button and dragging a prefab.
    private bool _dragging;

    // The instance of the prefab that the user has created.
    private GameObject _areaSelectorInstance;

    // This is the distance from the camera to the scene prefab.  We need this in order to move
    // the prefab to the location of the mouse pointer.
    private float _distance;

    // This value is true when the mouse is pressed and false when its not.  If the user drags
    // a finger across a touch screen I am assuming the mouse button would still be pressed so
    // that this script would move the object around in the scene.
    private bool _isMouseDown;

    // We should not have to keep finding the main camera such as each frame, we can find it
    // when the component starts and then store a reference for easy access.
    private Camera _cameraMain;

    // True while the area selector instance exists.
    [HideInInspector]
    public bool ISAreaSelectorActivated;

    // Horizontal scale factor applied to the area selector instance.
    [HideInInspector]
    public float FieldSize;

    // The rect transform of the buttons panel; clicks over it do not start or end a drag.
    private RectTransform _buttonsPanelRectTransform;

    public Action HideBlockAction;

    [HideInInspector]
    public Action<float> AreaEffectAction;

    private float _distDrag;

    // Use this for initialization
    void Start()
    {
        _cameraMain = Camera.main;

        _buttonsPanelRectTransform = ButtonsPanel.transform as RectTransform;

        // Edge strip for auto-scroll: a tenth of the larger screen side, e.g. 192 pixels on a
        // 1920x1080 screen.
        _scrollDelta = Math.Max(Screen.width, Screen.height) / 10;

        _gameScope = GameScope.GetInstance();
        y = transform.position.y;
        // The selector and the edge scroll are bounded by the two attack points.
        _xMinAreaEffectDrag = _gameScope.GetPlayerAttackPointPosition().x;
        _xMaxAreaEffectDrag = _gameScope.GetEnemyAttackPointPosition().x;
    }

    void Update()
    {
        var screenPoint = Input.mousePosition;

        // This branch runs while an area effect waits for a target or camera dragging is
        // disallowed.
        if (_gameScope.WaiteFlag || !_gameScope.CanDrag())
        {
            var corners = new Vector3[4];
            _buttonsPanelRectTransform.GetWorldCorners(corners);
            // Compares the top-left corner of the buttons panel with the pointer, so presses on
            // the button strip are ignored.
            var isBelowButtonPanel = corners[1].y < screenPoint.y;

            if (Input.GetMouseButton(0))
            {
                // Test to see if the mouse has been pressed yet.
                if (_isMouseDown == false && isBelowButtonPanel)
                {
                    // Since the mouse was pressed lets do the events that need to happen
                    // only one time in the OnMouseDown() function.
                    _isMouseDown = true;
                    OnMouseDown();
                }
            }
            else
            {
                // Since the mouse button is not being held down now we can just test to see
                // if we need to do the things in OnMouseUp.
                if(_isMouseDown && isBelowButtonPanel)
                {
                    _isMouseDown = false;
                    OnMouseUp();
                }
            }

            // This test will only return true if the left mouse button is being pressed.  So if
            // _dragging is true we will be moving the prefab when we move the mouse.
            if (_dragging)
            {
                var offset = _areaSelectorInstance.transform.position;
                // Here we convert the position of the mouse pointer in 2D space to 3D space.  We do
                // this so we know where to position the prefab in the world space we are looking at.
                var ray = _cameraMain.ScreenPointToRay(screenPoint);
                var pt = ray.GetPoint(_distance);

                // Outside the span between the attack points the selector stays put and the rest
                // of this frame is skipped, edge scrolling included.
                if (!(_gameScope.GetPlayerAttackPointPosition().x < pt.x) ||
                    !(pt.x < _gameScope.GetEnemyAttackPointPosition().x))
                {
                    return;
                }

                // Only x follows the pointer; y and z keep the selector on its line.
                pt.y = offset.y;
                pt.z = offset.z;
                _areaSelectorInstance.transform.position = pt;
            }

            // While an area is being chosen, keeping the pointer near a screen edge scrolls the
            // camera at _speed units per second, within the attack-point bounds, and normal
            // dragging is skipped.
            if (_gameScope.GetSelectArea())
            {
                if (screenPoint.x < _scrollDelta)
                {
                    if (transform.position.x > _xMinAreaEffectDrag)
                        transform.position -= new Vector3(_speed * Time.deltaTime, 0, 0);
                }

                if (screenPoint.x > Screen.width - _scrollDelta)
                {
                    if (transform.position.x < _xMaxAreaEffectDrag)
                        transform.position += new Vector3(_speed * Time.deltaTime, 0, 0);
                }

                return;
            }
        }

        // When dragging is disallowed the anchor resets every frame, so the offset is zero and the
        // camera only gets clamped in place.
        if (Input.GetMouseButtonDown(0) || !_gameScope.CanDrag())
        {
            hit_position = screenPoint;
            camera_position = transform.position;
        }
        if (Input.GetMouseButton(0) || !_gameScope.CanDrag())
        {
            current_position = screenPoint;
            LeftMouseDrag();
        }
    }

    private void LeftMouseDrag()
    {
        // Y is pinned so the pan is purely horizontal.
        current_position.y = hit_position.y = camera_position.y;

        Vector3 dist = _cameraMain.ScreenToWorldPoint(current_position) - _cameraMain.ScreenToWorldPoint(hit_position);
        // Inverted so the scene follows the finger: moving the pointer right moves the camera
        // left.
        dist *= -1;

        Vector3 position = camera_position + dist;
        position.y = y;

        var cameraSize = _cameraMain.orthographicSize * Camera.main.aspect;
        // The clamp uses the half-width of the orthographic view, so the view never shows beyond
        // XMin or XMax.
        position.x = Mathf.Clamp(position.x, XMin + cameraSize, XMax - cameraSize);

        // The middle layer moves at two thirds of the camera's x, which gives a parallax effect.
        Middel.transform.position = new Vector3(position.x / 1.5f, Middel.transform.position.y);

        transform.position = position;
    }

    public void OnMouseDown()
    {
        // Does nothing unless an area effect is waiting for a target.
        if (!_gameScope.WaiteFlag)
            return;
    
        // So that we know that we are holding down the mouse button and dragging an item.
        _dragging = true;

        // Instantiate the prefab that the user selected in the scene. We also keep a reference
        // to the instantiated prefab so we can move it and get rid of it later.
        var pos = new Vector3(transform.position.x, AreaSelector.transform.position.y, AreaSelector.transform.position.z);
        _areaSelectorInstance = Instantiate(AreaSelector, pos, new Quaternion());
        ISAreaSelectorActivated = true;

        // Stretch the instance horizontally by FieldSize.
        _areaSelectorInstance.transform.localScale = new Vector3(FieldSize * _areaSelectorInstance.transform.localScale.x
            , _areaSelectorInstance.transform.localScale.y);

        // Find the distance this object is from the camera.  This is used while dragging in Update().
        _distance = Vector3.Distance(_areaSelectorInstance.transform.position, Camera.main.transform.position);

        // Turns on the edge scrolling in Update and stops normal camera dragging.
        _gameScope.SetSelectArea(true);
    }

    // When we let go of the mouse button to stop dragging we need to destroy the prefab that we instantiated.
    public void OnMouseUp()
    {
        if (!_gameScope.WaiteFlag)
            return;

        // Reports where the selector was released; AreaEffectAction must be set by the time the
        // button is let go.
        AreaEffectAction(_areaSelectorInstance.transform.position.x);

        DestroyAreaSelector();
    }

    /// <summary>
    /// Clears every flag the selection set, so the next press starts a fresh selection and the
    /// camera can be dragged again.
    /// </summary>
    public void DestroyAreaSelector()
    {
        Destroy(_areaSelectorInstance);
        ISAreaSelectorActivated = false;

        _dragging = false;

        _gameScope.WaiteFlag = false;
        _gameScope.SetSelectArea(false);
        _isMouseDown = false;
    }
}
