// Stand-in for Unity's UI (UnityEngine.UI): Button, Text, Image, Slider, ScrollRect, CanvasScaler and text mesh effects.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [NonSerialized] ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// The event data is ignored, so any button's click fires onClick, unlike Unity, which only
        /// acts on a left click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }

    // onValueChangedCall stands for the inspector's On Value Changed: a public method of this object's or a parent's components, called when value changes.
    public class Slider : Selectable
    {
        public string onValueChangedCall;
        [SerializeField] float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                // The value is not clamped to a range or rounded, unlike Unity's Slider, which
                // clamps to minValue and maxValue and can round to whole numbers.
                if (m_Value == value) return;
                m_Value = value;
                for (Transform t = transform; t != null; t = t.parent)
                    foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                        mb.GetType().GetMethod(onValueChangedCall ?? "", Type.EmptyTypes)?.Invoke(mb, null);
            }
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        // Unity's default is true; here only the graphics a prefab marks catch presses.
        public bool raycastTarget;

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which sizes the RectTransform to the sprite's
        /// native pixel size.
        /// </summary>
        public override void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        public Font font;
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text)
                {
                    return;
                }
                m_Text = value;
                BaseMeshEffect[] effects = GetComponents<BaseMeshEffect>();
                if (effects.Length > 0)
                {
                    VertexHelper vh = new VertexHelper(m_Text.Length);
                    foreach (BaseMeshEffect effect in effects)
                    {
                        effect.ModifyMesh(vh);
                    }
                }
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    // One quad (4 vertices, 6 indices) per character, as the text mesh has.
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();

        internal VertexHelper(int quads)
        {
            for (int i = 0; i < quads * 4; i++)
            {
                UIVertex v = new UIVertex();
                v.position = new Vector3(i / 4 + (i % 4 == 1 || i % 4 == 2 ? 1 : 0), i % 4 < 2 ? 1 : 0, 0);
                verts.Add(v);
            }
        }

        public int currentVertCount
        {
            get { return verts.Count; }
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            for (int q = 0; q < verts.Count; q += 4)
            {
                foreach (int k in new[] { 0, 1, 2, 2, 3, 0 })
                {
                    stream.Add(verts[q + k]);
                }
            }
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            verts[i] = vertex;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which sets the scroll velocity to zero.
        /// </summary>
        public virtual void StopMovement()
        {
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }
}
