// Stand-in for Blazorise: the title of a modal.
namespace Blazorise;

public class ModalTitle : ElementComponent
{
    protected override string TagName => "h5";
    protected override string ClassNames => "modal-title";
}
