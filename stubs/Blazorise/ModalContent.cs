// Stand-in for Blazorise: the dialog box of a modal.
namespace Blazorise;

public class ModalContent : ElementComponent
{
    [Parameter] public bool Centered { get; set; }

    protected override string ClassNames => Centered ? "modal-content modal-dialog-centered" : "modal-content";
}
