// Stand-in for Blazorise: the body of a modal.
namespace Blazorise;

public class ModalBody : ElementComponent
{
    protected override string ClassNames => "modal-body";
}
