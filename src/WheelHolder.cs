/*
 * Swaps the crusher wheel's sprites and keeps the tooth renderers in step with the current tooth
 * sprite. Awake caches the scene's default arm, fire and shield sprites. ChangeWheelGraphics
 * applies new sprites, falling back to those defaults or to _DefaultTooth when an argument is
 * null. AddTooth gives each newly registered tooth the current tooth sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class WheelHolder : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _WheelShield;
    [SerializeField]
    private SpriteRenderer _WheelArm;
    [SerializeField]
    private SpriteRenderer _FireAdd;

    [SerializeField]
    private Sprite _DefaultTooth;
    [SerializeField]
    private Crusher.ToothSpawner _Spawner;

    private Sprite _CurrentTooth;
    private Sprite _DefaultShield;
    private Sprite _DefaultArm;
    private Sprite _DefaultFire;

    private List<SpriteRenderer> _Teeth;


    private void Awake()
    {
        _DefaultArm = _WheelArm.sprite;
        _DefaultFire = _FireAdd.sprite;
        _DefaultShield = _WheelShield.sprite;
        _Teeth = new List<SpriteRenderer>();
    }

    void Start()
    {
        // The spawner is initialised in Start, after this object's Awake has created _Teeth and
        // cached the defaults.
        _Spawner.Init();
    }

    void Update()
    {
    }

    /// <summary>
    /// The shield has no fallback and is applied as given. A null tooth resets all registered
    /// teeth, and any added later, to _DefaultTooth.
    /// </summary>
    public void ChangeWheelGraphics(Sprite shield, Sprite fireAdd = null, Sprite wheelArm = null,
        Sprite tooth = null)
    {
        _WheelShield.sprite = shield;
        _WheelArm.sprite = wheelArm == null ? _DefaultArm : wheelArm;
        _FireAdd.sprite = fireAdd == null ? _DefaultFire : fireAdd;
        if (_Teeth.Count > 0)
        {
            for (int i = 0; i < _Teeth.Count; i++)
            {
                _Teeth[i].sprite = tooth == null ? _DefaultTooth : tooth;
            }
        }

        _CurrentTooth = tooth == null ? _DefaultTooth : tooth;
    }

    public void AddTooth(SpriteRenderer tooth)
    {
        tooth.sprite = _CurrentTooth;
        _Teeth.Add(tooth);
    }

    /// <summary>
    /// This only forgets the renderers; it does not destroy or change them.
    /// </summary>
    public void ClearTeethCollection()
    {
        _Teeth.Clear();
    }
}
