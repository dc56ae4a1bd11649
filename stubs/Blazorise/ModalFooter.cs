// Stand-in for Blazorise: the footer of a modal.
namespace Blazorise;

public class ModalFooter : ElementComponent
{
    protected override string ClassNames => "modal-footer";
}
