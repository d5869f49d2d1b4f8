/*
 * Runs a prize wheel scene with two rings turning in opposite directions and a vertical slot reel,
 * all driven by a per-frame state machine. Each frame, Update advances the state, reads touch
 * input, applies free rotation and publishes the ring angles to the lights, in that order.
 * Dragging turns the rings, and a fast enough release starts a spin. After one second a use-spin
 * request is queued, or a random result is made when offline, and the result sets target angles
 * and a target reel slot. SLOWING stops the reel, then the inner ring, then the outer ring, after
 * which STOP credits the reward and REWARD and DONE timers lead back to IDLE. Server errors and
 * the 10-second response timeout go through TIMEOUT to DONE.
 */
using System.Collections.Generic;
using com.syvefen.core.network.entrypoint;
using com.syvefen.core.network.json;
using static com.syvefen.fra.config.Product;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.arena;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
namespace com.syvefen.fra.scenes
{
    public class SpinningWheel : BaseScene
    {
        #region STATE
        /// <summary>
        /// The declaration order matters: UpdateStates and UpdateTouch compare states with &lt; and
        /// &gt;, so reordering members changes when the close controls show and when touch input is
        /// accepted.
        /// </summary>
        public enum ESpinState
        {
            IDLE,
            INTERACTION,
            SPIN,
            WAITSERVERRESPONSE,
            SLOWING,
            STOP,
            REWARD,
            TIMEOUT,
            DONE
        }
        public ESpinState SpinState { get; set; }
        /// <summary>
        /// Every transition should go through here rather than the public setter, because this also
        /// clears the state label and pushes the new state to each carnival light.
        /// </summary>
        protected void SetSpinState(ESpinState ss)
        {
            SpinState = ss;
            UpdateDebugText();
            ApplyLightState();
        }
        /// <summary>
        /// The Unity bool check on the Text is false when the label is unassigned or destroyed, so
        /// the label is optional.
        /// </summary>
        private void UpdateDebugText()
        {
            if (WheelStateText)
            {
                WheelStateText.text = string.Empty;
            }
        }
        #endregion

        #region UI
        public Text SpinsNumberText;
        public GameObject NoMoreSpins;
        public GameObject InnerWheel;
        public Text InnerWheelText;
        public GameObject OuterWheel;
        public Text OuterWheelText;
        public Text WheelStateText;

        /// <summary>
        /// Index 0 is the scene's template label and later entries are its clones, one per slice.
        /// Reward CoinIndex and MultiplierIndex index these lists directly.
        /// </summary>
        private List<Text> _innerWheelText = new List<Text>();
        private List<Text> _outerWheelText = new List<Text>();
        #endregion
        #region ROTATIONSPEED
        /// <summary>
        /// Both values are in degrees per frame, as returned by CheckInteraction. A release above
        /// SpinThreshold starts a spin and is clamped to SpinMax; with both at 10, a flick of -14
        /// becomes -10.
        /// </summary>
        public float SpinThreshold = 10.0f;
        public float SpinMax = 10.0f;
        public float RotationDampening = 0.5f;
        #endregion
        #region SLOTINFO

        /// <summary>
        /// Sizes are slice angles in degrees and must sum to 360 and match the payout count, which
        /// ErrorCheckSlots checks. A currency entry indexes CurrencyPrefabs, and a negative entry
        /// hides that slice's icon.
        /// </summary>
        public List<float> SlotSizes = new List<float>();
        public List<string> SlotPayout = new List<string>();
        public List<int> SlotCurrency = new List<int>();

        public List<float> OuterSlotSizes = new List<float>();
        public List<string> OuterSlotPayout = new List<string>();
        public List<int> OuterSlotCurrency = new List<int>();

        public List<Sprite> CurrencyPrefabs = new List<Sprite>();
        #endregion
        #region SLOTSURROUNDINGLIGHTS
        /// <summary>
        /// These are the angles the rings brake toward, set by ApplySpinResult from the chosen
        /// slice.
        /// </summary>
        private float _targetRotationInner;
        private float _targetRotationOuter;

        public CarnivalLight Light;

        /// <summary>
        /// Lights are spaced evenly around the wheel, so the default of 50 places one every 7.2
        /// degrees.
        /// </summary>
        public int NumLights = 50;
        private List<CarnivalLight> _lights = new List<CarnivalLight>();
        #endregion
        #region SERVERREWARDS
        /// <summary>
        /// A non-null _reward means a result has arrived and has not yet been credited;
        /// ApplyRewards clears it. _rewardContainer holds the totals that are used for level and
        /// animations.
        /// </summary>
        protected SpinReward _reward;
        protected RewardContainer _rewardContainer;
        #endregion
        #region SLOTSGAME
        public Button ClosingPlane;
        public GameObject CloseButton;

        /// <summary>
        /// This is how far each sliding door moves outward from its rest position when fully open.
        /// </summary>
        public float SlotsDoorMove;

        /// <summary>
        /// This multiplies the reel scroll: at 10 and a slot height of 40, labels move 400 units
        /// per second. Zero means the reel has stopped.
        /// </summary>
        private float _slotsSpeed = 10.0f;

        public Text SlotsText;
        public List<Image> SlotsSlidingDoors = new List<Image>();
        
        private List<Vector3> _doorPos = new List<Vector3>();

        /// <summary>
        /// _targetSlot is the reel label to stop on. _currentSlot is the label that crossed y = 0
        /// during this frame, or -1 when none did.
        /// </summary>
        private int _targetSlot = -1;
        private int _currentSlot = -1;

        /// <summary>
        /// A value of 1 means the doors are closed and 0 means fully open; each direction takes one
        /// second.
        /// </summary>
        private float _doorOpenTimer = 1.0f;

        private List<Text> _slots = new List<Text>();
        public List<string> SlotsValues = new List<string>();
        #endregion
        #region TIMERS

        /// <summary>
        /// These are degrees per frame applied by UpdateRotation, not scaled by deltaTime. At
        /// release the outer speed is the negated inner speed.
        /// </summary>
        private float _spinSpeedInner;
        private float _spinSpeedOuter;

        /// <summary>
        /// Each timer counts seconds down and is reset to its starting value when it expires, so
        /// the next spin gets the full duration.
        /// </summary>
        private float _doneTimer = 1.0f;

        /// <summary>
        /// This is the last non-zero drag delta; the first frame without movement uses it as the
        /// release flick.
        /// </summary>
        private Vector3 _inputLastDelta = Vector3.zero;
        private float _spinTimer = 1.0f;
        private float _timeoutTimer = 3.0f;
        private float _responseTimeout = 10.0f;
        private float _rewardTimer = 3.0f;
        #endregion

        #region REWARDS
        /// <summary>
        /// These parallel lists hold the highlighted labels and their colours, so that entry i is
        /// restored to colour i.
        /// </summary>
        List<Text> _winningEffects = new List<Text>();
        List<Color> _winningEffectsOriginalColour = new List<Color>();
        #endregion

        #region INIT
        /// <summary>
        /// SetSpinState runs here before the lights exist, so only the label is touched. The door
        /// positions captured at the end are the closed positions that UpdateDoors offsets from.
        /// </summary>
        protected override void Awake()
        {
            PartyModule.Instance.PlayerChangedBubbleState(com.syvefen.fra.network.partyserver.PlayerState.IN_STORE);

            SetSpinState(ESpinState.IDLE);

            ErrorCheckSlots(SlotSizes, SlotPayout, "InnerWheel");
            ErrorCheckSlots(OuterSlotSizes, OuterSlotPayout, "OuterWheel");
            UpdateSpinsNumber();
            base.Awake();

            for (int i = 0; i < SlotsSlidingDoors.Count; ++i)
            {
                _doorPos.Add(SlotsSlidingDoors[i].transform.localPosition);
            }
        }

        /// <summary>
        /// A result that arrived but was never credited at STOP is still credited here, with
        /// onDestroy set so no highlight is left behind.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            ApplyRewards(true);

            PartyModule.Instance.PlayerChangedBubbleState(com.syvefen.fra.network.partyserver.PlayerState.ONLINE);
        }

        protected void UpdateSpinsNumber()
        {
            if (SpinsNumberText)
            {
                SpinsNumberText.text = GetNumSpins().ToString();
            }
        }

        /// <summary>
        /// This is virtual so a subclass can supply a different spin count; every spin check reads
        /// it.
        /// </summary>
        protected virtual int GetNumSpins()
        {
            return Storage.Instance.PlayerAccount.Spins;
        }
        #endregion

        #region STATE
        /// <summary>
        /// This drives the reel for each state. IDLE closes the doors and builds the labels once.
        /// SPIN opens the doors and scrolls. WAITSERVERRESPONSE scrolls. SLOWING scrolls and
        /// decelerates. TIMEOUT freezes everything. DONE falls to the default and closes the doors.
        /// </summary>
        private void UpdateSlots()
        {
            switch (SpinState)
            {
                case ESpinState.IDLE:
                    UpdateSlotClose();
                    CreateSlots();
                    break;
                case ESpinState.SPIN:
                    UpdateSlotOpen();
                    UpdateSlotSpin(_slotsSpeed);
                    break;
                case ESpinState.WAITSERVERRESPONSE:
                    UpdateSlotSpin(_slotsSpeed);
                    break;
                case ESpinState.SLOWING:
                    UpdateSlotSpin(_slotsSpeed);
                    UpdateSlotStop();
                    break;
                case ESpinState.STOP:
                    break;
                case ESpinState.INTERACTION:
                case ESpinState.REWARD:
                    break;
                case ESpinState.TIMEOUT:
                    UpdateTimeout();
                    break;
                default:
                    UpdateSlotClose();
                    break;
            }
        }

        /// <summary>
        /// This always returns 40 whatever label is passed, so every reel label has the same
        /// height.
        /// </summary>
        private float SlotsSize(Text t)
        {
            return 40.0f;
        }

        /// <summary>
        /// This runs only while _slots is empty and the template is assigned, so the labels are
        /// built once. The template stays at its own position, and clone i sits at y = 40 * i with
        /// the template's x and z.
        /// </summary>
        private void CreateSlots()
        {
            if (_slots.Count == 0)
            {
                if (SlotsText)
                {
                    for (int i = 0; i < SlotsValues.Count; ++i)
                    {
                        if (i == 0)
                        {
                            _slots.Add(SlotsText);
                        }
                        else
                        {
                            Text newt = GameObject.Instantiate<Text>(_slots[0]);
                            newt.transform.SetParent(_slots[0].transform.parent);
                            _slots.Add(newt);

                            Vector3 pos = _slots[0].transform.localPosition;
                            pos.y = SlotsSize(newt) * i;
                            _slots[i].transform.localPosition = pos;
                        }
                        _slots[i].transform.localScale = Vector3.one;
                        _slots[i].text = SlotsValues[i];
                    }
                }
            }
        }

        /// <summary>
        /// This restores the reel speed to at least 10 for the next spin and moves the doors back
        /// toward closed.
        /// </summary>
        private void UpdateSlotClose()
        {
            if (_slotsSpeed < 10.0f)
            {
                _slotsSpeed = 10.0f;
            }
            if (_doorOpenTimer < 1.0f)
            {
                _doorOpenTimer += Time.deltaTime;
                if (_doorOpenTimer > 1.0f)
                {
                    _doorOpenTimer = 1.0f;
                }
            }
            UpdateDoors();
        }

        /// <summary>
        /// With SlotsDoorMove 100 and timer 0.25, a door sits 75 units from rest. The sign of its
        /// current x decides which way it slides, so doors right of the centre move right. This
        /// relies on _doorPos having the same count as SlotsSlidingDoors.
        /// </summary>
        private void UpdateDoors()
        {
            for (int i = 0; i < SlotsSlidingDoors.Count; ++i)
            {
                Vector3 pos = SlotsSlidingDoors[i].transform.localPosition;
                float move = pos.x > 0 ? SlotsDoorMove : -SlotsDoorMove;
                pos.x = _doorPos[i].x + (move * (1.0f - _doorOpenTimer));
                SlotsSlidingDoors[i].transform.localPosition = pos;
            }
        }

        private void UpdateSlotOpen()
        {
            if (_doorOpenTimer > 0.0f)
            {
                _doorOpenTimer -= Time.deltaTime;
                if (_doorOpenTimer <= 0.0f)
                {
                    _doorOpenTimer = 0.0f;
                }
            }
            UpdateDoors();
        }

        /// <summary>
        /// Labels move down by deltaTime * 40 * speed and wrap around. With 6 labels the lowest y
        /// is -120, so a label reaching -125 wraps to 120 - 5 = 115, which keeps the 240-unit loop
        /// evenly spaced. _currentSlot is reset on each call, so it only holds the label that
        /// crossed from above 0 to at or below 0 on this frame.
        /// </summary>
        private void UpdateSlotSpin(float speed = 1.0f)
        {
            _currentSlot = -1;
            for (int i = 0; i < _slots.Count; ++i)
            {
                Vector3 pos = _slots[i].transform.localPosition;
                pos.y -= Time.deltaTime * SlotsSize(_slots[0]) * speed;
                float lowestY = -SlotsSize(_slots[i]) * _slots.Count / 2.0f;
                float preventoffset = lowestY - pos.y;

                if (preventoffset > 0.0f)
                {                    
                    pos.y = SlotsSize(_slots[i]) * _slots.Count / 2.0f;
                    pos.y -= preventoffset;
                }
                bool past = _slots[i].transform.localPosition.y > 0.0f;
                bool present = pos.y <= 0.0f;
                if (past && present)
                {
                    _currentSlot = i;
                }
                _slots[i].transform.localPosition = pos;
            }
        }

        /// <summary>
        /// Speed drops by 3 per second until it is no longer above 2, so going from 10 to under 4
        /// takes about two seconds. After that the reel stops on the frame the target label crosses
        /// the centre.
        /// </summary>
        private void UpdateSlotStop()
        {
            if (_slotsSpeed > 2.0f)
            {
                _slotsSpeed -= Time.deltaTime * 3.0f;
            }
            if (_currentSlot == _targetSlot)
            {
                if (_slotsSpeed < 4.0f)
                {
                    _slotsSpeed = 0.0f;
                }
            }
        }

        /// <summary>
        /// Both targets are optional and are skipped when unassigned.
        /// </summary>
        private void EnableClosingPlane(bool b)
        {
            if (ClosingPlane)
            {
                ClosingPlane.enabled = b;
            }
            if (CloseButton)
            {
                CloseButton.SetActive(b);
            }
        }

        /// <summary>
        /// The close controls are hidden from SPIN through REWARD and shown in IDLE, INTERACTION,
        /// TIMEOUT and DONE. STOP lasts a single frame: it credits the reward and moves on to
        /// REWARD.
        /// </summary>
        protected void UpdateStates()
        {
            EnableClosingPlane(SpinState < ESpinState.SPIN || SpinState > ESpinState.REWARD);
            UpdateSlots();
            switch (SpinState)
            {
                case ESpinState.IDLE:
                    UpdateIdle();
                    break;
                case ESpinState.INTERACTION:
                    break;
                case ESpinState.SPIN:
                    UpdateSpin();
                    break;
                case ESpinState.WAITSERVERRESPONSE:
                    UpdateWaitingForResponse();
                    break;
                case ESpinState.SLOWING:
                    UpdateSlowing();
                    break;
                case ESpinState.STOP:
                    ApplyRewards();
                    SetSpinState(ESpinState.REWARD);
                    break;
                case ESpinState.REWARD:
                    UpdateReward();
                    break;
                case ESpinState.DONE:
                    UpdateDone();
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// This holds DONE for one second while the reel doors close, then returns to IDLE.
        /// </summary>
        private void UpdateDone()
        {
            _doneTimer -= Time.deltaTime;
            if (_doneTimer <= 0.0f)
            {
                _doneTimer = 1.0f;
                SetSpinState(ESpinState.IDLE);
            }
        }
        #endregion
        #region INIT
        /// <summary>
        /// Mismatches are only logged, and the scene keeps running. CreateText separately skips a
        /// ring whose counts differ.
        /// </summary>
        private void ErrorCheckSlots(List<float> sizes, List<string> payouts, string name)
        {
            float sum = 0;
            for (int i = 0; i < sizes.Count; ++i)
            {
                sum += sizes[i];
            }
            if (Mathf.Abs(360.0f - sum) > float.Epsilon)
            {
                Debug.LogError("SpinningWheel : Slot Sizes do not add up to 360 degrees " + name);
            }
            if (sizes.Count != payouts.Count)
            {
                Debug.LogError("SpinningWheel SlotSizes/SlotPayout mismatch " + name);
            }
        }

        /// <summary>
        /// A ring whose size and payout counts differ gets no labels at all. Each label built also
        /// gets its currency icon.
        /// </summary>
        private void CreateText()
        {
            if (SlotSizes.Count == SlotPayout.Count)
            {                            
                for (int i = 0; i < SlotSizes.Count; ++i)
                {
                    var text = CreateText(i, 1.5f, InnerWheel.transform, InnerWheelText, ref _innerWheelText, SlotSizes, SlotPayout);
                    ApplyCurrency(i, text, SlotCurrency);
                   
                }
            }

            if (OuterSlotSizes.Count == OuterSlotPayout.Count)
            {
                for (int i = 0; i < OuterSlotSizes.Count; ++i)
                {
                    var text = CreateText(i, 1.5f, OuterWheel.transform, OuterWheelText, ref _outerWheelText, OuterSlotSizes, OuterSlotPayout);
                    ApplyCurrency(i, text, OuterSlotCurrency);
                }
            }
        }

        /// <summary>
        /// currencyList must have an entry for every slice index. Labels without a child Image are
        /// left unchanged.
        /// </summary>
        private void ApplyCurrency(int index, Text t, List<int> currencyList)
        {
            Image child =  t.GetComponentInChildren<Image>();
            if (child)
            {
                if (currencyList[index] >= 0)
                {
                    child.enabled = true;
                    child.sprite = ApplyCurrencySprite(currencyList[index]);
                }
                else
                {
                    child.enabled = false;
                }
            }
        }

        private Sprite ApplyCurrencySprite(int index)
        {
            return CurrencyPrefabs[index];
        }

        /// <summary>
        /// Labels and lights are built before base.Start, after Awake has set IDLE.
        /// </summary>
        protected override void Start()
        {
            CreateText();
            CreateLights();
            CheckNoMoreSpins();

            base.Start();
        }

        /// <summary>
        /// The first light is the scene's own Light and the rest are clones. In the second loop,
        /// light i is rotated to i * 360 / NumLights around z, and that same angle is stored as its
        /// TriggerValue.
        /// </summary>
        private void CreateLights()
        {
            float ltargetrotation = 360.0f / NumLights;
            for (int i = 0; i < NumLights; ++i)
            {
                CarnivalLight cl = null;
                if (i == 0)
                {
                    cl = Light;
               
                }
                else
                {
                    cl = GameObject.Instantiate<CarnivalLight>(Light);
                   
                }
                _lights.Add(cl);
            }

            for (int i = 0; i < _lights.Count; ++i)
            {
                _lights[i].transform.SetParent(_lights[0].transform.parent);
                _lights[i].transform.localPosition = _lights[0].transform.localPosition;
                _lights[i].transform.localScale = Vector3.one;
                Vector3 v = Vector3.zero;
                v.z = (ltargetrotation) * i;
                _lights[i].transform.eulerAngles = v;
                _lights[i].TriggerValue = v.z;
            }
        }

        /// <summary>
        /// This passes the current state to every light; SetSpinState calls it on each transition.
        /// </summary>
        private void ApplyLightState()
        {
            for (int i = 0; i < _lights.Count; ++i)
            {
                _lights[i].SetStateFromSpin(SpinState);
            }
        }

        /// <summary>
        /// These static fields are shared by all CarnivalLight instances and are refreshed every
        /// frame with the outer and inner ring angles.
        /// </summary>
        private void UpdateLights()
        {
            CarnivalLight.GlobalValue = OuterWheel.transform.eulerAngles.z;
            CarnivalLight.GlobalValueSecondary = InnerWheel.transform.eulerAngles.z;
        }

        /// <summary>
        /// The first call reuses the prefab itself and later calls clone list[0]. Each label is
        /// placed at the ring's origin and turned to the middle of its slice; for sizes [90, 90,
        /// 180], index 1 spans 90 to 180, so it is rotated by -135 around z. The size argument is
        /// not read.
        /// </summary>
        private Text CreateText(int sliceindex, float size, Transform parent, Text prefab, ref List<Text> list,
                                        List<float> slotsizelist, List<string> slotpayoutlist)
        {
            if (list.Count == 0)
            {
                list.Add(prefab);
            }
            else
            {
                Text t = GameObject.Instantiate<Text>(list[0]);
                list.Add(t);
            }
            list[list.Count - 1].transform.SetParent(parent);
            list[list.Count - 1].transform.position = parent.transform.position;
            list[list.Count - 1].transform.localScale = Vector3.one;
                   
            list[list.Count - 1].text = slotpayoutlist[sliceindex].ToString();
            float trotation = GetTargetRotation(slotsizelist, sliceindex, true);
            float trotation2 = GetTargetRotation(slotsizelist, sliceindex, false);
            trotation += (trotation2 - trotation) / 2.0f;
            list[list.Count - 1].transform.eulerAngles = Vector3.zero;
            list[list.Count - 1].transform.Rotate(0, 0, -trotation);
            return list[list.Count - 1];
        }

        /// <summary>
        /// The banner is toggled only when its state differs. This returns true only when the
        /// banner exists and the spin count is at or below zero.
        /// </summary>
        private bool CheckNoMoreSpins()
        {
            if (NoMoreSpins)
            {
                bool nomoreSpins = GetNumSpins() <= 0;
                if (NoMoreSpins.activeSelf != nomoreSpins)
                {
                    NoMoreSpins.SetActive(nomoreSpins);
                }

                if (nomoreSpins)
                {
                    return true;
                }
            }
            return false;
        }


        #endregion
        #region INTERACTION
        /// <summary>
        /// Input is accepted only in IDLE and INTERACTION, and only when the spin count is not
        /// exactly zero. While the finger moves, the rings follow the drag; the first still frame
        /// turns the last delta into a spin attempt.
        /// </summary>
        private void UpdateTouch()
        {
            // can't interact when spinning
            if (SpinState > ESpinState.INTERACTION)
            {
                return;
            }
            var numSpins = GetNumSpins();
            if (numSpins == 0)
            {
                return;
            }
            UpdateDebugText();

            Vector3 inputDelta = SingleTouchInput.getInputDelta();
            if(inputDelta!=Vector3.zero)
            {
                CheckInteraction(inputDelta);
                _inputLastDelta = inputDelta;
            }
            else
            {                
                Spin(_inputLastDelta);      
                _inputLastDelta = Vector3.zero;
            }
        }
        /// <summary>
        /// Passing the release delta through CheckInteraction rotates the rings once more by that
        /// delta. Below the threshold the state stays INTERACTION, so UpdateRotation ignores the
        /// stored speeds.
        /// </summary>
        private void Spin(Vector3 spin)
        {
            if(spin== Vector3.zero)
            {
                return;
            }

            _spinSpeedInner = CheckInteraction(spin);
    
            if (Mathf.Abs(_spinSpeedInner) > SpinThreshold)
            {
                if (Mathf.Abs(_spinSpeedInner) > SpinMax)
                {
                    _spinSpeedInner = SpinMax * (Mathf.Abs(_spinSpeedInner) / _spinSpeedInner);
                }
                SetSpinState(ESpinState.SPIN);
            }
            _spinSpeedOuter = -_spinSpeedInner;
        }

        /// <summary>
        /// The sign of each axis is flipped by screen quadrant, measured from the screen centre
        /// offset by the outer wheel's world position, so a circular drag turns the wheel one
        /// consistent way. Example: a drag with delta.x = 4 in the top half gives x = -4, rot = 4 *
        /// 0.5 = 2, so the inner ring turns by -2 and the outer ring by +2.
        /// </summary>
        private float CheckInteraction(Vector3 delta)
        {
            // if we were idle then always accept interaction
            if (SpinState == ESpinState.IDLE)
            {
                SetSpinState(ESpinState.INTERACTION);
            }
            Vector3 center = new Vector3(Canvas.pixelRect.width / 2, Canvas.pixelRect.height / 2, 0.0f);

            Vector3 inputPosition = SingleTouchInput.getInputPosition();
            // need different rotations values depending on which region of the screen were in.
            bool top = inputPosition.y > (center.y + OuterWheel.transform.position.y);
            bool right = inputPosition.x > (center.x + OuterWheel.transform.position.x);

            float x = top ? -delta.x : delta.x;
            float y = right ? -delta.y : delta.y;

            float rot = -x + y;
            rot *= RotationDampening;

            InnerWheel.transform.Rotate(0, 0, -rot);
            OuterWheel.transform.Rotate(0, 0, rot);

            return rot;
        }

        #endregion

        #region UPDATE
        /// <summary>
        /// The state update runs before the touch update, so a spin started by touch this frame is
        /// first advanced on the next frame.
        /// </summary>
        protected virtual void Update()
        {
            UpdateStates();
            UpdateTouch();
            UpdateRotation();
            UpdateLights();
        }
        /// <summary>
        /// During INTERACTION the drag turns the rings directly, so stored speeds are not applied
        /// then.
        /// </summary>
        private void UpdateRotation()
        {
            if (SpinState == ESpinState.INTERACTION)
            {
                return;
            }
           
            OuterWheel.transform.Rotate(0, 0, _spinSpeedOuter);
            InnerWheel.transform.Rotate(0, 0, _spinSpeedInner);
        }
        /// <summary>
        /// The rings spin freely for one second before the request is sent. The timer is reset to 1
        /// here so the next spin waits again.
        /// </summary>
        private void UpdateSpin()
        {
            if (_spinTimer > 0.0f)
            {
                _spinTimer -= Time.deltaTime;
                if (_spinTimer <= 0.0f)
                {                  
                    _spinTimer = 1.0f;
                    SendUseSpinRequest();
                }
            }
        }

        /// <summary>
        /// This freezes both rings and the reel for three seconds, then moves to DONE.
        /// </summary>
        private void UpdateTimeout()
        {
            
            if (_timeoutTimer > 0.0f)
            {
                _spinSpeedInner = 0.0f;
                _spinSpeedOuter = 0.0f;
                _slotsSpeed = 0.0f;

                _timeoutTimer -= Time.deltaTime;
                if (_timeoutTimer <= 0.0f)
                {
                    _timeoutTimer = 3;
                    SetSpinState(ESpinState.DONE);
                }
            }
        }        
        #endregion
        #region TARGETROTATION
        /// <summary>
        /// This returns the cumulative angle at the start of the slice when near is true, or at its
        /// end when it is false. For sizes [90, 90, 180] and index 2, that gives 180 or 360. An
        /// index past the end returns the full sum.
        /// </summary>
        private float GetTargetRotation(List<float> slotsizelist, int index, bool near = false)
        {
            float r = 0.0f;
            for (int i = 0; i < slotsizelist.Count; ++i)
            {
                if (near && index == i)
                {
                    return r;
                }
                r += slotsizelist[i];
                if (index == i)
                {
                    return r;
                }
            }
            return r;
        }


        /// <summary>
        /// This picks a random angle in the middle half of the slice, rounded up. For a slice from
        /// 90 to 180, diff is 22.5, so the result falls between 113 and 158.
        /// </summary>
        private float ApplyTargetRotation(int index, List<float> sizeList)
        {
            float target = GetTargetRotation(sizeList, index, true);
            float target2 = GetTargetRotation(sizeList, index, false);
            float diff = (target2 - target) / 4.0f;
            return Mathf.Ceil(UnityEngine.Random.Range(target + diff, target2 - diff));
        }

        #endregion

        #region NETWORK
        /// <summary>
        /// If no response arrives within 10 seconds, the spin is treated as an error.
        /// </summary>
        private void UpdateWaitingForResponse()
        {
            if (_responseTimeout > 0.0f)
            {
                _responseTimeout -= Time.deltaTime;
                if (_responseTimeout <= 0.0f)
                {
                    // timeout, handle this
                    SpinError();
                }
            }
        }

        /// <summary>
        /// This resets the response timer so the next request gets the full 10 seconds.
        /// </summary>
        protected void SpinError()
        {
            SetSpinState(ESpinState.TIMEOUT);
            _responseTimeout = 10.0f;
        }

        /// <summary>
        /// The rings drift in opposite directions at a fresh random 10 to 30 degrees per second
        /// each frame.
        /// </summary>
        private void UpdateIdle()
        {
            OuterWheel.transform.Rotate(0, 0, UnityEngine.Random.Range(10.0f, 30.0f) * Time.deltaTime);
            InnerWheel.transform.Rotate(0, 0, -UnityEngine.Random.Range(10.0f, 30.0f) * Time.deltaTime);
        }

        /// <summary>
        /// Winning labels stay white for three seconds, then their colours are restored and the
        /// no-spins banner is refreshed before DONE.
        /// </summary>
        private void UpdateReward()
        {
            if (_rewardTimer > 0.0f)
            {
                _rewardTimer -= Time.deltaTime;
                UpdateWinningEffects();
                if (_rewardTimer <= 0.0f)
                {
                    _rewardTimer = 3.0f;
                    CleanupWinningEffects();
                    CheckNoMoreSpins();
                    SetSpinState(ESpinState.DONE);
                }
            }
        }

        /// <summary>
        /// Braking is staged: nothing happens until the reel has stopped, the outer ring is braked
        /// only once the inner ring's speed is zero, and STOP is reached when all three speeds are
        /// zero.
        /// </summary>
        private void UpdateSlowing() 
        {
            UpdateDebugText();
            // add a threshold before deccelerating the wheels
            if (_slotsSpeed <= 0.0f)
            {
                UpdateSlowingWheel(ref _spinSpeedInner, _targetRotationInner, InnerWheel.transform, 1.2f, SpinMax, 220);
                if (Mathf.Abs(_spinSpeedInner) <= 0.0f)
                {
                    UpdateSlowingWheel(ref _spinSpeedOuter, _targetRotationOuter, OuterWheel.transform, 1.5f, SpinMax, 220);
                    if (DoneSpinning())
                    {
                        SetSpinState(ESpinState.STOP);
                    }
                }
            }
        }

        /// <summary>
        /// This first works out the remaining angle to the target in the spin direction. Within
        /// brakeDistance, the required speed falls linearly with distance, but it replaces the
        /// current speed only when it is lower and within a quarter of medianSpeed of it; otherwise
        /// the ring keeps its speed. Example with speed 10 and median 10: at 180 degrees the
        /// required speed is 8.18, so the speed becomes 8.18, and below 1 degree it snaps to 0.
        /// </summary>
        private void UpdateSlowingWheel(ref float spinSpeed, float target, Transform wheelTransform, float drag, float medianSpeed, float brakeDistance)
        {
            float distance = target - wheelTransform.eulerAngles.z;
            if (distance < 0.0f)
            {
                if (spinSpeed > 0.0f)
                {                
                    distance = 360.0f + distance;
                }
                else
                {
                    distance *= -1.0f;
                }
            }
            if (distance > brakeDistance && spinSpeed < 0)
            {
                distance -= 360.0f;
                distance *= -1.0f;
            }

            if (distance < brakeDistance)
            {
                float spinRequired = (distance / brakeDistance) * medianSpeed * (spinSpeed > 0 ? 1.0f : -1.0f);
                float direction = Mathf.Abs(spinRequired) - Mathf.Abs(spinSpeed);

                if (Mathf.Abs(spinRequired) < Mathf.Abs(spinSpeed) && Mathf.Abs(direction) < medianSpeed * 0.25f)
                {
                    spinSpeed = spinRequired;
                    if (distance < 1)
                    {
                        spinSpeed = 0;
                    }
                }
            }
        }

        /// <summary>
        /// SLOWING uses this to decide when to move to STOP.
        /// </summary>
        private bool DoneSpinning()
        {
            return (System.Math.Abs(_spinSpeedInner) <= 0.0f && System.Math.Abs(_spinSpeedOuter) <= 0.0f && _slotsSpeed <= 0.0f);
        }

        /// <summary>
        /// When connected, this queues the request and waits for the response. When offline, it
        /// makes a random result at once and moves to SLOWING. It returns whether a request was
        /// sent.
        /// </summary>
        public virtual bool SendUseSpinRequest()
        {
                        
            if (SocialServer.Instance.IsConnected())
            {
                SocialServer.Instance.QueueRequest(new Request(FraRequestTypes.Normal.UseSpin));
                _responseTimeout = 10.0f;
    
                SetSpinState(ESpinState.WAITSERVERRESPONSE);
                return true;
            }
            
            // generate random spin result
            ApplySpinResult();
            return false;    
        }

        /// <summary>
        /// Only use-spin responses are handled. The reward is stored for STOP to credit, and the
        /// spin label re-reads the stored count.
        /// </summary>
        public override void SuccessCallback(Response response)
        {
            if (response is UseSpinResponse)
            {
                var resp = (UseSpinResponse)response;
                _reward = resp.SpinResult;
                _rewardContainer = resp.Reward;
                ApplySpinResult(_reward);
                UpdateSpinsNumber();
            }          
        }

        /// <summary>
        /// The label and its current colour are appended at the same index so that cleanup can
        /// restore the colour.
        /// </summary>
        private void AddWinningEffect(ref List<Text> list, int index)
        {
            Text toChange = list[index];
            _winningEffects.Add(toChange);
            _winningEffectsOriginalColour.Add(toChange.color);
        }

        private void UpdateWinningEffects()
        {
            for (int i = 0; i < _winningEffects.Count; ++i)
            {
                _winningEffects[i].color = Color.white;
            }
        }

        /// <summary>
        /// Both lists are cleared so the next reward starts with no highlights.
        /// </summary>
        private void CleanupWinningEffects()
        {            
            for (int i = 0; i < _winningEffects.Count; ++i)
            {
                 _winningEffects[i].color = _winningEffectsOriginalColour[i];
            }
            _winningEffects.Clear();
            _winningEffectsOriginalColour.Clear();
        }

        /// <summary>
        /// Coins, experience and level are written to the stored account before any animation, so
        /// they apply even without a canvas. This assumes _rewardContainer is set whenever _reward
        /// is, as SuccessCallback ensures. An offline result leaves _reward null, so nothing is
        /// credited.
        /// </summary>
        private void ApplyRewards( bool onDestroy = false )
        {
            if (_reward != null)
            {
                Storage.Instance.PlayerAccount.SoftCurrency = Storage.Instance.PlayerAccount.SoftCurrency + _reward.CoinReward;

                var exp = Storage.Instance.PlayerAccount.GetExperience();
                Storage.Instance.PlayerAccount.SetExperience(exp + _reward.XpReward);
                if(_rewardContainer.LevelReward > 0)
                {
                    Storage.Instance.PlayerAccount.SetLevel(_rewardContainer.TotalLevel);
                }

                if (Canvas)
                {
                    // Coins fly from the winning inner label and experience from the winning reel
                    // label. Both animations are parented under the canvas child named "Anchor".
                    Transform anchor = Canvas.transform.Find("Anchor");
                    GameObject st = PlayerAccount.GetCurrencyElement(ECurrency.COINS);
                    
                   
                        ScrollElement se = st.GetComponent<ScrollElement>();
                       
                        CurrencyJuiceAnimation.CreateCoinAnimation(anchor.transform, _innerWheelText[_reward.CoinIndex].transform.position,
                            se.TargetPosition(), _rewardContainer.SoftCurrencyReward, ECurrency.COINS);
                   

                    Vector3 target = PlayerInfoHandler.Instance.GetExperienceTargetPosition();
                    CurrencyJuiceAnimation.CreateXpAnimation(anchor.transform, _slots[_reward.XpIndex].transform.position,
                                            target, _rewardContainer.ExperienceReward);

                    PlayerInfoHandler.Instance.RefreshWithAnimation();
                  
                    var ct = PopupText.CreateTextPopupInScreenSpace(anchor.transform, target - new Vector3(0, 0.2f, 0),
                        "+" + _rewardContainer.ExperienceReward, Color.blue, Color.black);
                    ct.SetDeltaPosition(new Vector3(0, -0.15f, 0));

                    // On destroy, REWARD never runs to restore the colours, so no highlight is
                    // added.
                    if (!onDestroy)
                    {
                        AddWinningEffect(ref _innerWheelText, _reward.CoinIndex);
                        AddWinningEffect(ref _outerWheelText, _reward.MultiplierIndex);
                    }

                }

                // Only the first item of the reward is shown.
                if (_rewardContainer != null && _rewardContainer.Items != null && _rewardContainer.Items.Count > 0)
                {
                    ItemRewards.ShowItemReward(_rewardContainer.Items[0]);

                    var main = MainMenu.Instance();
                    if (main != null)
                    {
                        main.CreatePlayerIconNotification();
                    }

                }
                
                // Clearing the reward makes later calls, such as the one in OnDestroy after STOP,
                // do nothing.
                _reward = null;
            }
            
        }

        /// <summary>
        /// Server indices pick the slices and the reel label. Without a reward, each ring gets a
        /// random slice, and the reel target comes from the integer Random.Range, whose upper bound
        /// is exclusive, giving 0 to SlotsValues.Count - 2.
        /// </summary>
        protected void ApplySpinResult(SpinReward reward = null)
        {
            if (reward != null)
            {
                _targetRotationInner = ApplyTargetRotation(reward.CoinIndex, SlotSizes);
                _targetRotationOuter = ApplyTargetRotation(reward.MultiplierIndex, OuterSlotSizes);
                _targetSlot = reward.XpIndex;
            }
            else
            {
                _targetRotationInner = ApplyTargetRotation(UnityEngine.Random.Range(0, SlotSizes.Count), SlotSizes);
                _targetRotationOuter = ApplyTargetRotation(UnityEngine.Random.Range(0, OuterSlotSizes.Count), OuterSlotSizes);
                _targetSlot = UnityEngine.Random.Range(0, SlotsValues.Count - 1);
            }

            SetSpinState(ESpinState.SLOWING);
            UpdateDebugText();
        }

        /// <summary>
        /// The no-spins code sets the stored spin count to zero. Every use-spin error shows a modal
        /// and goes through TIMEOUT.
        /// </summary>
        public override void ErrorCallback(Response response)
        {
            if (response is UseSpinResponse)
            {
                int code = response.ErrorCode;
                if (code == SocialServerErrorCodes.UseSpinNoSpins)
                {
                    ModalDialogue.CreateForceYes("Error", "You do not have any spins left");
                    Storage.Instance.PlayerAccount.Spins = 0;

                }
                else
                {
                    ModalDialogue.CreateForceYes("Error", "Something went wront, error code: " + code);

                }
                SpinError();
            }
        }
        #endregion
    }
}
