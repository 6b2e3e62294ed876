/*
 * Keeps the rider's chosen cart and mazel models and their two colors in step with saved student
 * data and with the scene. Start loads the saved choice, and each model swap or color change
 * writes the current choice back under the MazelCoaster key. The models ride the track by being
 * reparented to the joints of whichever track piece starts playing. While the customizer is open
 * they move to the customizer locators, and when it closes they return to transforms recorded in
 * Start. Spin and Reset calls turn the cart locator only.
 */
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;
using Zenject;
using ColorExtensions = Uniject.Impl.ColorExtensions;

namespace Lanvania.Mercury
{
    public class MazelCoasterCharacterManager : MonoBehaviour, ICharacterManager, ISpinnable
    {
        /// <summary>
        /// Degrees added per SpinLeft or SpinRight call; it is a fixed step per call, not scaled by
        /// frame time.
        /// </summary>
        const float RotationSpeed = 2.0f;

        [Inject("Customizer")]
        private ActivatableAction _customizerAction = null;

        Transform _mazelNode;
        Transform _cartNode;

        public SwappableGameObject SwappableCartInjection;
        /// <summary>
        /// SwappableCart and the other interface-typed fields are copied from the matching
        /// Injection fields in ManualInjection, so they are unset until that runs.
        /// </summary>
        public ISwappableGameObject SwappableCart;

        public TwoTone CartShaderInjection;
        public ITwoTone CartShader;

        public SwappableGameObject SwappableMazelInjection;
        public ISwappableGameObject SwappableMazel; 

        public TwoTone MazelShaderInjection;
        public ITwoTone MazelShader;

        public Transform CartCamera;

        public Transform CustomizerCartLocator;
        public Transform CustomizerMazelLocator;

        /// <summary>
        /// Helper transforms created in ManualInjection; Start copies the cart and mazel nodes'
        /// parent and world pose into them so closing the customizer can put the models back.
        /// </summary>
        Transform _initCartTransform;
        Transform _initMazelTransform;
        Quaternion _cartDefaultRotation;

        /// <summary>
        /// Saved prefab names are matched against these by exact GameObject name when character
        /// data is downloaded.
        /// </summary>
        public GameObject[] CartPrefabs = new GameObject[4];
        public GameObject[] MazelPrefabs = new GameObject[4];

        /// <summary>
        /// Local Euler rotations applied after a model or the camera is parented to a track joint;
        /// for example the cart ends at Quaternion.Euler(90, -90, 0) relative to CartJoint.
        /// </summary>
        Vector3 _cartRotationOffset = new Vector3(90, -90, 0);
        Vector3 _mazelRotationOffset = new Vector3(0, 90, 0);
        Vector3 _cartCameraRotationOffset = new Vector3(-80, 90, 0);


        [Inject]
        public ITrackManager TrackManager { get; set; }

        [Inject]
        public IStudentDataProvider StudentDataProvider { get; set; }

        [Inject]
        public IInstantiator Instantiator { get; set; }

        [Inject]
        public ILogger Logger { get; set; }


        /// <summary>
        /// Runs after injection; Start depends on the interface fields and helper transforms
        /// assigned here.
        /// </summary>
        [PostInject]
        public void ManualInjection()
        {
            SwappableCart = SwappableCartInjection;
            CartShader = CartShaderInjection;
            SwappableMazel = SwappableMazelInjection;
            MazelShader = MazelShaderInjection;

            _initCartTransform = new GameObject("InitialCartTransformInfo").transform;
            _initMazelTransform = new GameObject("InitialMazelTransformInfo").transform;
        }


        public void Start()
        {
            _customizerAction.Activated += OpenCustomizerButtonPressed;
            _customizerAction.Deactivated += CloseCustomizerButtonPressed;

            TrackManager.NewPiecePlaying += NewTrackPiecePlaying;

            StudentDataProvider.OnSetValueCompleted += StudentCharacterDataSaved;
            StudentDataProvider.OnGetValueCompleted += StudentCharacterDataDownloaded;

            // Listen for GameObject swaps
            SwappableCart.GameObjectSwapped += SwapCart;
            SwappableMazel.GameObjectSwapped += SwapMazel;
            CartShader.OnChange += CreateAndSendCharacterData;
            MazelShader.OnChange += CreateAndSendCharacterData;

            // The download handler reads Node again after each swap, so these fields follow the
            // swapped-in model.
            _cartNode = SwappableCart.Node;
            _mazelNode = SwappableMazel.Node;

            // The snapshot is taken before the customizer ever moves the models, so
            // CloseCustomizerButtonPressed restores their scene placement.
            SetTransformInfo(_initCartTransform, _cartNode);
            SetTransformInfo(_initMazelTransform, _mazelNode);

            _cartDefaultRotation = CustomizerCartLocator.localRotation;

            // The answer arrives through StudentCharacterDataDownloaded, subscribed above.
            StudentDataProvider.GetValueAsync(StudentDataKey.MazelCoaster.ToString());
        }


        public void SpinRight()
        {
            // Turns the cart locator 2 degrees about its own up axis per call; SpinLeft uses the
            // opposite sign.
            CustomizerCartLocator.Rotate(Vector3.up, -RotationSpeed);
        }

        public void SpinLeft()
        {
            CustomizerCartLocator.Rotate(Vector3.up, RotationSpeed);
        }

        public void Reset()
        {
            // Returns the locator to the rotation captured in Start, undoing any number of spin
            // steps.
            CustomizerCartLocator.localRotation = _cartDefaultRotation;
        }


        private void NewTrackPiecePlaying()
        {
            AttachToTrackPiece(TrackManager.CurrentTrackPiece);
        }

        private void SwapCart()
        {
            CreateAndSendCharacterData();
        }

        private void SwapMazel()
        {
            CreateAndSendCharacterData();
        }

        void CreateAndSendCharacterData()
        {
            GameObject cart = SwappableCart.GetGameObject();
            // Drops everything from the first '(' so a clone named "Cart2(Clone)" is saved as
            // "Cart2", the plain prefab name the download handler looks up; names without
            // "(Clone)" are kept whole.
            string cartName = cart.name.Contains("(Clone)") ? cart.name.Substring(0, cart.name.IndexOf("(")) : cart.name;

            GameObject mazel = SwappableMazel.GetGameObject();
            string mazelName = mazel.name.Contains("(Clone)") ? mazel.name.Substring(0, mazel.name.IndexOf("(")) : mazel.name;

            // Shader colors are converted to the Lanvania color type for saving; the download
            // handler converts them back with ToUnityColor.
            MazelCoasterCharacterData mazelCoasterCharacterData = new MazelCoasterCharacterData(cartName, ColorExtensions.ToLanvaniaColor(CartShader.Color1), ColorExtensions.ToLanvaniaColor(CartShader.Color2),
                                                                                            mazelName, ColorExtensions.ToLanvaniaColor(MazelShader.Color1), ColorExtensions.ToLanvaniaColor(MazelShader.Color2));

            StudentDataProvider.SetValueAsync(StudentDataKey.MazelCoaster.ToString(), mazelCoasterCharacterData);
        }


        public void AttachToTrackPiece(ITrackPiece trackPiece)
        {
            // Parenting, then zeroing local position and rotation and setting scale to one, snaps
            // each object onto its joint before the fixed offsets are applied.
            _cartNode.parent = trackPiece.CartJoint;
            _mazelNode.parent = trackPiece.MazelJoint;
            CartCamera.parent = trackPiece.CartCameraJoint;

            ResetTransformation(_cartNode, _mazelNode, CartCamera);

            _cartNode.localRotation = Quaternion.Euler(_cartRotationOffset);
            _mazelNode.localRotation = Quaternion.Euler(_mazelRotationOffset);
            CartCamera.localRotation = Quaternion.Euler(_cartCameraRotationOffset);
        }

        /// <summary>
        /// With originIsParent false the target becomes a sibling of origin, otherwise its child;
        /// in both cases world position and rotation are copied and scale is left unchanged.
        /// </summary>
        void SetTransformInfo(Transform target, Transform origin, bool originIsParent = false)
        {
            target.parent = originIsParent ? origin : origin.parent;
            target.position = origin.position;
            target.rotation = origin.rotation;
        }

        void ResetTransformation(params Transform[] transforms)
        {
            foreach (var nextTransform in transforms)
            {
                nextTransform.localPosition = Vector3.zero;
                nextTransform.localRotation = Quaternion.identity;
                nextTransform.localScale = Vector3.one;
            }
        }


        void OpenCustomizerButtonPressed()
        {
            // Parents each model to its customizer locator and gives it the locator's world pose.
            SetTransformInfo(_cartNode, CustomizerCartLocator, true);
            SetTransformInfo(_mazelNode, CustomizerMazelLocator, true);
        }

        void CloseCustomizerButtonPressed()
        {
            SetTransformInfo(_cartNode, _initCartTransform);
            SetTransformInfo(_mazelNode, _initMazelTransform);
        }

        void StudentCharacterDataSaved(object sender, StudentDataProviderEventArgs e)
        {
            if (!e.Success)
                Logger.Error("Unable to save student " + e.Key + " information.");
            else
                Logger.Debug("Successfully saved student " + e.Key + " information!");
        }

        void StudentCharacterDataDownloaded(object sender, StudentDataProviderEventArgs e)
        {
            // Failed or empty downloads leave the current models and colors as they are.
            if (e.Success)
            {
                MazelCoasterCharacterData characterData = e.GetValue<MazelCoasterCharacterData>();
                if (characterData != null)
                {
                    // Exact name match against the names saved by CreateAndSendCharacterData; when
                    // none matches, the error lists every available name and the cart is left
                    // unchanged.
                    GameObject cart = CartPrefabs.FirstOrDefault(x => x.name == characterData.CartPrefabName);
                    if (cart != null)
                    {
                        GameObject newCart = Instantiator.Instantiate(cart); // Instantiate cart from characterData.cartName
                        SwappableCart.SwapGameObject(newCart);
                        // Node is refreshed so later AttachToTrackPiece and customizer moves act
                        // on the swapped model's node.
                        _cartNode = SwappableCart.Node;

                        CartShader.Color1 = ColorExtensions.ToUnityColor(characterData.CartMainColor);
                        CartShader.Color2 = ColorExtensions.ToUnityColor(characterData.CartDetailColor);
                    }
                    else
                    {
                        Logger.Error("Unable to find " + characterData.CartPrefabName + " in the Cart List:");
                        for (int i = 0; i < CartPrefabs.Length; i++)
                            Logger.Error("\t" + CartPrefabs[i].name);
                    }


                    // Handled independently of the cart, so a missing cart name does not stop the
                    // mazel from loading.
                    GameObject mazel = MazelPrefabs.FirstOrDefault(x => x.name == characterData.MazelPrefabName);
                    if (mazel != null)
                    {
                        GameObject newMazel = Instantiator.Instantiate(mazel); // Instantiate mazel from characterData.mazelName
                        SwappableMazel.SwapGameObject(newMazel);
                        _mazelNode = SwappableMazel.Node;

                        MazelShader.Color1 = ColorExtensions.ToUnityColor(characterData.MazelMainColor);
                        MazelShader.Color2 = ColorExtensions.ToUnityColor(characterData.MazelDetailColor);
                    }
                    else
                    {
                        Logger.Error("Unable to find " + characterData.MazelPrefabName + " in the Mazel List:");
                        for (int i = 0; i < MazelPrefabs.Length; i++)
                            Logger.Error("\t" + MazelPrefabs[i].name);
                    }

                }
            }
        }
    }
}
