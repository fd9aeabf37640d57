/*
 * Base class for screen transition effects driven by a TransitionManager. It keeps two screenshot
 * textures shown through SpriteRenderer1 and SpriteRenderer2, and configures the manager's
 * transition camera before the animation starts. It also announces completion through
 * OnTransitionComplete. Subclasses implement StartTransition and may override
 * SetToPreAnimationState and the UsesScreenShot flags. Initialize has to run before
 * ShowScreenOverlay, which reads Manager.
 */
using System.Collections;
using Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition.transitions.Cube;
using Facebook.Unity;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition
{
    public abstract class AScreenTransition : MonoBehaviour, IScreenTransition
    {
        [Header("Camera")]
        public CameraClearFlags CameraClear = CameraClearFlags.SolidColor;
        public Color ClearColor;

        public SpriteRenderer SpriteRenderer1;
        public SpriteRenderer SpriteRenderer2;

        private Signal _onTransitionCompleteSignal;
        /// <summary>
        /// Created lazily; OnAnimationComplete dispatches it only if it has been created.
        /// </summary>
        public Signal OnTransitionComplete
        {
            get { return _onTransitionCompleteSignal ?? (_onTransitionCompleteSignal = new Signal()); }
        }
        
        private Sprite _sprite1;
        private Sprite _sprite2;
        private Texture2D _texture1;
        private Texture2D _texture2;
        protected TransitionManager Manager;

        public virtual void Initialize(TransitionManager manager)
        {
            Manager = manager;
        }


        public abstract IEnumerator StartTransition(TransitionParams transitionParams = null);

        public void ShowScreenOverlay(TransitionParams transitionParams = null)
        {
            // The transition camera is optional; without it only the pre-animation state is set.
            if (Manager.TransitionCamera != null)
            {
                Manager.TransitionCamera.clearFlags = CameraClear;
                Manager.TransitionCamera.backgroundColor = ClearColor;
            }

            // Hook for subclasses to place their sprites before the animation; the base version
            // does nothing.
            SetToPreAnimationState(transitionParams);
        }

        public virtual void SetToPreAnimationState(TransitionParams transitionParams = null)
        {
            
        }

        public virtual Texture2D ScreenShot1
        {
            get { return _texture1; }
            set
            {
                _texture1 = value;
                // The previous sprite is destroyed before a new one is built, so repeated
                // assignments don't pile up sprites; the texture itself is not destroyed here.
                Destroy(_sprite1);
                if (_texture1 != null)
                {
                    // The sprite covers the whole texture, with a centred pivot and 100 pixels per
                    // unit.
                    _sprite1 = Sprite.Create(_texture1, 
                        new Rect(0f, 0f, _texture1.width, _texture1.height), new Vector2(0.5f, 0.5f), 100f,0, SpriteMeshType.FullRect);

                    if (SpriteRenderer1 != null)
                    {
                        SpriteRenderer1.sprite = _sprite1;
                    }
                }
                else
                {
                    _sprite1 = null;
                    SpriteRenderer1.sprite = null;
                }
            }
        }

        public virtual Texture2D ScreenShot2
        {
            get { return _texture2; }
            set
            {
                _texture2 = value;
                Destroy(_sprite2);
                if (_texture2 != null)
                {
                    _sprite2 = Sprite.Create(_texture2,
                        new Rect(0f, 0f, _texture2.width, _texture2.height), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect);

                    if (SpriteRenderer2 != null)
                    {
                        SpriteRenderer2.sprite = _sprite2;
                    }
                }
                else
                {
                    _sprite2 = null;
                    SpriteRenderer2.sprite = null;
                }
            }
        }

        /// <summary>
        /// Both default to true; subclasses may override them to report that a screenshot is not
        /// used.
        /// </summary>
        public virtual bool UsesScreenShot1
        {
            get { return true; }
        }

        public virtual bool UsesScreenShot2
        {
            get { return true; }
        }

        
        
        /// <summary>
        /// Hides both renderers, then notifies listeners if any have subscribed.
        /// </summary>
        protected virtual void OnAnimationComplete()
        {
            SpriteRenderer1.enabled = false;
            SpriteRenderer2.enabled = false;
           

            if (_onTransitionCompleteSignal != null)
            {
                _onTransitionCompleteSignal.Dispatch();
            }
        }
    }
}
