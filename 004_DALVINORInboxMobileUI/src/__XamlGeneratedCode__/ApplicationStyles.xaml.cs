/*
 * Registers converters, styles and data templates; several styles bind their sizes and colors to
 * properties of an ancestor MainLayoutViewModel.
 */
namespace __XamlGeneratedCode__ {
	using System.Collections.Generic;
	using Microsoft.Maui;
	using Microsoft.Maui.Controls;
	using DALVINOR.Inbox.Mobile.UI.Converters;
	using DALVINOR.Inbox.Mobile.UI.ViewModels;

	public partial class __TypeBBDB23DF3ED8695D : ResourceDictionary {
		private void InitializeComponent() {
			Add("StringTrimmed", new StringToTrimedStringConverter());
			Add("BoolToColor", new BoolToColorConverter());

			var commonStates = new VisualStateGroup { Name = "CommonStates" };
			commonStates.States.Add(new VisualState {
				Name = "Normal",
				Setters = { new Setter { Property = VisualElement.OpacityProperty, Value = 1d } }
			});
			commonStates.States.Add(new VisualState {
				Name = "Pressed",
				Setters = { new Setter { Property = VisualElement.OpacityProperty, Value = 0.5d } }
			});
			var baseImageButtonStates = new VisualStateGroupList();
			baseImageButtonStates.Add(commonStates);

			var baseImageButton = new Style(typeof(ImageButton));
			baseImageButton.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = baseImageButtonStates });
			Add("BaseImageButton", baseImageButton);

			var baseFrame = new Style(typeof(Frame));
			baseFrame.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
			baseFrame.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindStaticResource("Clear") });
			baseFrame.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 0f });
			Add("BaseFrame", baseFrame);

			var navBarIconFrame = new Style(typeof(Frame)) { BasedOn = baseFrame };
			navBarIconFrame.Setters.Add(new Setter {
				Property = VisualElement.HeightRequestProperty,
				Value = new Binding("NavBarHeight", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MainLayoutViewModel)))
			});
			navBarIconFrame.Setters.Add(new Setter {
				Property = VisualElement.WidthRequestProperty,
				Value = new Binding("NavBarIconFrameWidth", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MainLayoutViewModel)))
			});
			Add("NavBarIconFrame", navBarIconFrame);

			var sideMenuShevronFrame = new Style(typeof(Frame)) { BasedOn = baseFrame };
			sideMenuShevronFrame.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			sideMenuShevronFrame.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			Add("SideMenuShevronFrame", sideMenuShevronFrame);

			var menuItemsTitle = new Style(typeof(Label));
			menuItemsTitle.Setters.Add(new Setter {
				Property = Label.TextColorProperty,
				Value = new Binding("MenuItemsTitleColor", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MainLayoutViewModel)))
			});
			menuItemsTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
			menuItemsTitle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(24d, 24d, 0d, 12d) });
			Add("MenuItemsTitle", menuItemsTitle);

			var menuBorderBox = new Style(typeof(BoxView));
			menuBorderBox.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			menuBorderBox.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d });
			menuBorderBox.Setters.Add(new Setter {
				Property = VisualElement.BackgroundColorProperty,
				Value = new Binding("MenuSectionBorderColor", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MainLayoutViewModel)))
			});
			Add("MenuBorderBox", menuBorderBox);

			var defaultLabel = new Style(typeof(Label));
			defaultLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "PoppinsRegular" });
			Add(defaultLabel);

			var sideMenuItemStyle = new DataTemplate();
			sideMenuItemStyle.LoadTemplate = new bu { parentValues = new object[] { sideMenuItemStyle, this }, root = this }.LoadDataTemplate;
			Add("SideMenuItemStyle", sideMenuItemStyle);

			var sideMenuTitleStyle = new DataTemplate();
			sideMenuTitleStyle.LoadTemplate = new bv { parentValues = new object[] { sideMenuTitleStyle, this }, root = this }.LoadDataTemplate;
			Add("SideMenuTitleStyle", sideMenuTitleStyle);

			var appsGroupTitleStyle = new DataTemplate();
			appsGroupTitleStyle.LoadTemplate = new bw { parentValues = new object[] { appsGroupTitleStyle, this }, root = this }.LoadDataTemplate;
			Add("AppsGroupTitleStyle", appsGroupTitleStyle);

			var sideMenuSectionSeparatorStyle = new DataTemplate();
			sideMenuSectionSeparatorStyle.LoadTemplate = new bx { parentValues = new object[] { sideMenuSectionSeparatorStyle, this }, root = this }.LoadDataTemplate;
			Add("SideMenuSectionSeparatorStyle", sideMenuSectionSeparatorStyle);

			var managebleAppItemStyle = new DataTemplate();
			managebleAppItemStyle.LoadTemplate = new bz { parentValues = new object[] { managebleAppItemStyle, this }, root = this }.LoadDataTemplate;
			Add("ManagebleAppItemStyle", managebleAppItemStyle);

			var notificationSoundItemStyle = new DataTemplate();
			notificationSoundItemStyle.LoadTemplate = new ca { parentValues = new object[] { notificationSoundItemStyle, this }, root = this }.LoadDataTemplate;
			Add("NotificationSoundItemStyle", notificationSoundItemStyle);
		}

		/// <summary>
		/// Looks in this dictionary first, then in the application's resources; a key found in
		/// neither throws instead of yielding null.
		/// </summary>
		private object FindStaticResource(string key) {
			if (TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
