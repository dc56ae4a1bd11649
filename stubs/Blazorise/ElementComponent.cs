// Stand-in for Blazorise: base of components that wrap their content in one element.
namespace Blazorise;

public abstract class ElementComponent : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected virtual string TagName => "div";

    protected virtual string ClassNames => null;

    protected virtual string StyleText => null;

    // False renders nothing at all (hidden alerts, closed menus).
    protected virtual bool IsShown => true;

    // Adds further attributes of the element; sequence numbers 10 to 19.
    protected virtual void AddAttributes(RenderTreeBuilder builder) { }

    // Adds the element's content; sequence numbers 20 to 29.
    protected virtual void AddContent(RenderTreeBuilder builder) => builder.AddContent(20, ChildContent);

    // Gives the child content access to this component through a cascading value.
    protected void AddCascadedContent<TComponent>(RenderTreeBuilder builder, TComponent component)
    {
        builder.OpenComponent<CascadingValue<TComponent>>(21);
        builder.AddAttribute(22, "Value", component);
        builder.AddAttribute(23, "IsFixed", true);
        builder.AddAttribute(24, "ChildContent", ChildContent);
        builder.CloseComponent();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!IsShown)
            return;
        builder.OpenElement(0, TagName);
        builder.AddAttribute(1, "class", ClassNames);
        builder.AddAttribute(2, "style", StyleText);
        AddAttributes(builder);
        AddContent(builder);
        builder.CloseElement();
    }
}
