// Stand-in for Blazorise: the header of a modal.
namespace Blazorise;

public class ModalHeader : ElementComponent
{
    protected override string ClassNames => "modal-header";
}
