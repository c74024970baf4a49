/*
 * Renders a fixed list of event statuses as rows, each pairing a colored chip with the status name
 * and a description in a MudText. Font-size CSS classes come from the FontSize parameter and the
 * dark-theme description class from IsDarkTheme, both read on every render. The render tree is
 * built by hand, so each raw element gets the CssScope attribute itself for its scoped styles to
 * match.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Pages.FAQ;

public class EventStatuses : ComponentBase
{
	/// <summary>
	/// Added as a valueless attribute to every raw element below; the MudText component is not
	/// given it.
	/// </summary>
	private const string CssScope = "b-cq0535i07z";

	[Parameter]
	public bool IsDarkTheme { get; set; }
	[Parameter]
	public ApplicationFontSizes FontSize { get; set; }

	/// <summary>
	/// List order is display order; each entry supplies the chip text, its colors and the
	/// description.
	/// </summary>
	private readonly List<EventStatusChip> _items = new()
	{
		new EventStatusChip
		{
			Name = "NEW",
			Description = "Initial SENTINEL event input into system.",
			Color = "#8C5400",
			BackgroundColor = "#FFE6C2",
		},
		new EventStatusChip
		{
			Name = "IN PROGRESS",
			Description = "SENTINEL event has been assigned to a staff or committee member for additional review and action.",
			Color = "#125386",
			BackgroundColor = "#CAE6FC",
		},
		new EventStatusChip
		{
			Name = "INTERNAL REVIEW",
			Description = "Sentinel event has assigned to a staff or committee for additional review and action.",
			Color = "#FFFFFF",
			BackgroundColor = "#1C80CF",
		},
		new EventStatusChip
		{
			Name = "SUBMITTED",
			Description = "SENTINEL event has been submitted by the pilot to the Company for resolution.",
			Color = "#006775",
			BackgroundColor = "#C2EFF5",
		},
		new EventStatusChip
		{
			Name = "APPROVED",
			Description = "SENTINEL event has been resolved with the Company. It has been paid and marked as closed.",
			Color = "#39571F",
			BackgroundColor = "#DBE8CF",
		},
		new EventStatusChip
		{
			Name = "DENIED",
			Description = "SENTINEL event has been resolved at the admin (staff or committee) level with the Company denying the event (and does not meet criteria for a grievance). The event is not available to the pilot in Pay Audit. Event tab will still show the event in the list.",
			Color = "#86251E",
			BackgroundColor = "#FCD2CF",
		},
		new EventStatusChip
		{
			Name = "PRE-GRIEVANCE",
			Description = "SENTINEL event has been identified for review to decide whether it qualifies to be included in a grievance.",
			Color = "#561561",
			BackgroundColor = "#E7CBEC",
		},
		new EventStatusChip
		{
			Name = "GRIEVANCE",
			Description = "SENTINEL event has been identified as having met the criteria for and has been included in a grievance. Details have been input into Legal Files.",
			Color = "#374383",
			BackgroundColor = "#D5D9EF",
		},
		new EventStatusChip
		{
			Name = "RESOLVED",
			Description = "Event has been correctly paid by AA with no action necessary by pilot or DALVINOR.",
			Color = "#526A76",
			BackgroundColor = "#EEEEEE",
		}
	};

	/// <summary>
	/// For example "#8C5400" and "#FFE6C2" give "color:#8C5400; background-color: #FFE6C2".
	/// </summary>
	private string GetStyle(string color, string backgroundColor)
	{
		return $"color:{color}; background-color: {backgroundColor}";
	}
	/// <summary>
	/// Small and Medium map to their own classes; any other value, Large or not, falls to
	/// "large-font".
	/// </summary>
	private string GetDescriptionFontSizeCssClasses()
	{
		return $"{FontSize switch
		{
			ApplicationFontSizes.Small => "small-font",
			ApplicationFontSizes.Medium => "medium-font",
			_ => "large-font",
		}}";
	}
	/// <summary>
	/// Always starts with "chip-content "; Medium yields "chip-content medium-font-chip".
	/// </summary>
	private string GetChipFontSizeCssClasses()
	{
		var classes = "chip-content ";
		classes += $"{FontSize switch
		{
			ApplicationFontSizes.Small => "small-font-chip",
			ApplicationFontSizes.Medium => "medium-font-chip",
			_ => "large-font-chip",
		}}";
		return classes;
	}

	/// <summary>
	/// Sequence numbers are fixed code positions that Blazor's diffing relies on, so the same
	/// numbers repeat for every item rather than counting up.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "section");
		builder.AddAttribute(1, "class", "sections-container");
		builder.AddAttribute(2, CssScope);
		foreach (var item in _items)
		{
			builder.OpenElement(3, "section");
			builder.AddAttribute(4, "class", "container");
			builder.AddAttribute(5, CssScope);

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "chip");
			builder.AddAttribute(8, CssScope);
			builder.OpenElement(9, "div");
			builder.AddAttribute(10, "style", GetStyle(item.Color, item.BackgroundColor));
			builder.AddAttribute(11, "class", GetChipFontSizeCssClasses());
			builder.AddAttribute(12, CssScope);
			builder.AddContent(13, item.Name);
			builder.CloseElement();
			builder.CloseElement();

			// Adds literal whitespace between the chip and the description.
			builder.AddMarkupContent(14, "\r\n\t\t\t");

			builder.OpenElement(15, "div");
			// Without the dark theme the class is "description " with a trailing space.
			builder.AddAttribute(16, "class", "description " + (IsDarkTheme ? "description-dark" : ""));
			builder.AddAttribute(17, CssScope);
			builder.OpenComponent<MudText>(18);
			builder.AddComponentParameter(19, "Class", GetDescriptionFontSizeCssClasses());
			// Each foreach iteration has its own item variable, so each fragment renders that
			// row's description.
			builder.AddAttribute(20, "ChildContent", (RenderFragment)(content => content.AddContent(21, item.Description)));
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
		}
		// Closes the outer section opened before the loop.
		builder.CloseElement();
	}
}
