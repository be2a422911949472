/*
 * Base class for the panels. It caches the UIPanel and TweenAlpha on first use and treats panel
 * alpha as the visibility state: Show and Hide return early when alpha is already 1 or 0, and
 * otherwise call the Will/Did hooks around the alpha change. PopulateItems fills a UIGrid from a
 * template child, giving each item its data through IItem. The other helpers hand navigation to
 * GuiController, pick leader sprites by unit category and format durations.
 */
using System;
using System.Collections.Generic;
using Apex;
using UnityEngine;
using OBREZA.UI.Main.Home;

[RequireComponent(typeof(UIPanel))]
public class PanelController : MonoBehaviour
{
	protected UIPanel _panel;

	protected TweenAlpha _tweenAlpha;

	public UIPanel panel
	{
		get
		{
			if (this._panel == null)
			{
				this._panel = base.GetComponent<UIPanel>();
			}
			return this._panel;
		}
	}

	public TweenAlpha tweenAlpha
	{
		get
		{
			if (this._tweenAlpha == null)
			{
				this._tweenAlpha = base.GetComponent<TweenAlpha>();
			}
			return this._tweenAlpha;
		}
	}

	public virtual string placeName
	{
		get
		{
			return base.name;
		}
	}

	public float alpha
	{
		get
		{
			return this.panel.alpha;
		}
		set
		{
			this.panel.alpha = value;
		}
	}

	public virtual void Show()
	{
		if (this.panel.alpha == 1f)
		{
			return;
		}
		base.gameObject.SetActive(true);
		// PanelWillShow runs before alpha is set, so subclasses see the old alpha inside it. The
		// GameObject is already active by then.
		this.PanelWillShow();
		this.panel.alpha = 1f;
		this.PanelDidShow();
	}

	public virtual void Hide()
	{
		if (this.panel.alpha == 0f)
		{
			return;
		}
		this.PanelWillHide();
		this.panel.alpha = 0f;
		this.PanelDidHide();
		// The object is deactivated only after PanelDidHide, so the hooks run on an active object.
		base.gameObject.SetActive(false);
	}

	public virtual void PanelWillPush() {}
	protected virtual void PanelWillShow() { }
	protected virtual void PanelDidShow() { }
	public virtual void PanelDidPop() { }
	protected virtual void PanelWillHide() { }
	protected virtual void PanelDidHide() { }

	/// <summary>
	/// Destroys every grid child except the template, reuses the template for the first item and
	/// clones it for the rest. With no items the template is hidden and an empty list is returned.
	/// </summary>
	protected List<Transform> PopulateItems<T>(IEnumerable<T> items, GameObject firstItem, UIGrid itemGrid)
	{
		List<Transform> transforms = new List<Transform>();
		firstItem.SetActive(true);
		foreach (Transform child in itemGrid.transform)
		{
			GameObject childObject = child.gameObject;
			if (childObject != firstItem)
			{
				// Deactivated at once because Destroy takes effect only at the end of the frame.
				childObject.SetActive(false);
				UnityEngine.Object.Destroy(childObject);
			}
		}
		int count = 0;
		foreach (T itemData in items)
		{
			Transform item = this.PopulateItem<T>(count++, itemData, firstItem, itemGrid);
			transforms.Add(item);
		}
		if (count == 0)
		{
			firstItem.SetActive(false);
		}
		itemGrid.Reposition();
		itemGrid.repositionNow = true;
		return transforms;
	}

	private Transform PopulateItem<T>(int itemIndex, T itemData, GameObject firstItem, UIGrid itemGrid)
	{
		Transform result = null;
		if (itemIndex == 0)
		{
			// Data is set only when the As lookup finds an IItem<T> on the object. Otherwise the
			// item is placed without data.
			PanelController.IItem<T> item = firstItem.As<PanelController.IItem<T>>(false);
			if (item != null)
			{
				item.data = itemData;
			}
			result = firstItem.transform;
		}
		else
		{
			Transform clone = UnityEngine.Object.Instantiate(firstItem.transform) as Transform;
			clone.parent = itemGrid.transform;
			clone.localScale = Vector3.one;
			clone.localRotation = Quaternion.identity;
			itemGrid.Reposition();
			PanelController.IItem<T> cloneItem = clone.As<PanelController.IItem<T>>(false);
			if (cloneItem != null)
			{
				cloneItem.data = itemData;
			}
			result = clone;
		}
		return result;
	}

	public void PushPanel(PanelController panel)
	{
		GuiController.instance.PushPanel(panel);
	}

	public void PushHomePanel(PanelController panel)
	{
		GuiController.instance.PushHomePanel(panel);
	}

	public void PushPanelAfterGoHome(PanelController panel)
	{
		GuiController.instance.PushPanelAfterGoHome(panel);
	}

	protected void ShowPanel<T>() where T : PanelController
	{
		// Looks only under GuiController and does nothing when no panel of type T is found.
		PanelController panelController = GuiController.instance.GetComponentInChildren<T>();
		if (panelController)
		{
			panelController.Show();
		}
	}

	protected void PushPanel<T>() where T : PanelController
	{
		PanelController panelController = GuiController.instance.GetComponentInChildren<T>();
		if (panelController)
		{
			GuiController.instance.PushPanel(panelController);
		}
	}

	protected void PushHomePanel<T>() where T : PanelController
	{
		PanelController panelController = GuiController.instance.GetComponentInChildren<T>();
		if (panelController)
		{
			GuiController.instance.PushHomePanel(panelController);
		}
	}

	public void OnDismiss()
	{
		GuiController.instance.PopPanel();
	}

	public void OnGoHome()
	{
		this.PushHomePanel<HomePanel>();
	}

	protected Sprite secretarySprite
	{
		get
		{
			Sprite result = null;
			HeroInstance heroLeader = Game.instance.GetHeroLeader(LeaderType.Secretary);
			if (heroLeader != null)
			{
				result = heroLeader.definition.LoadMainSprite();
			}
			return result;
		}
	}

	protected Sprite LeaderSpriteForUnit(UnitDefinition unitDefinition)
	{
		Sprite result = null;
		HeroInstance heroLeader = Game.instance.GetHeroLeader(this.LeaderTypeForUnit(unitDefinition));
		if (heroLeader != null)
		{
			result = heroLeader.definition.LoadMainSprite();
		}
		return result;
	}

	private LeaderType LeaderTypeForUnit(UnitDefinition unitDefinition)
	{
		// Defaults to Secretary for other categories. The "walls" unit overrides its category and
		// always maps to Walls.
		LeaderType result = LeaderType.Secretary;
		switch (unitDefinition.category)
		{
		case UnitCategory.ArmyBuildings:
			result = LeaderType.Army;
			break;
		case UnitCategory.ResourceBuildings:
			result = LeaderType.Resource;
			break;
		case UnitCategory.DefensiveBuildings:
			result = LeaderType.Defense;
			break;
		}
		if (unitDefinition.idString == "walls")
		{
			result = LeaderType.Walls;
		}
		return result;
	}

	protected string GetTimeString(float time)
	{
		// Negative times count as zero, and fractions are dropped. For example, 3725 gives 0 days,
		// 1 hour, 2 minutes and 5 seconds, each followed by its unit suffix. Zero parts are
		// omitted, so 0 gives an empty string.
		int total = (time > 0f) ? ((int)time) : 0;
		int seconds = total % 60;
		total /= 60;
		int minutes = total % 60;
		total /= 60;
		int hours = total % 24;
		total /= 24;
		int days = total;
		return ((days != 0) ? (days + "日") : string.Empty) + ((hours != 0) ? (hours + "時") : string.Empty) + ((minutes != 0) ? (minutes + "分") : string.Empty) + ((seconds != 0) ? (seconds + "秒") : string.Empty);
	}

	/// <summary>
	/// Write-only data slot that PopulateItem fills on each template or clone.
	/// </summary>
	public interface IItem<TData>
	{
		TData data
		{
			set;
		}
	}
}
