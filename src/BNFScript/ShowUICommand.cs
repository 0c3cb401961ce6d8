/*
 * Loads a tutorial popup under UI/Popup onto the back or front layer through UIManager. It then
 * makes the popup the tutorial's current UI element.
 */
namespace BNFScript {
    using UnityEngine;

    public class ShowUICommand : Command {
        private string path;
        private string layer;

        public ShowUICommand(string[] str) {
            path = str[1];
            layer = str[2];
        }

        /// <summary>
        /// Any layer token other than back, including front, ends up on the front layer. The result
        /// is cast with as, so an element that is not a TutorialPopup arrives as null.
        /// </summary>
        public override bool Run(float dt) {
            UIManager.ElementLayer newLayer = UIManager.ElementLayer.FRONT;
            switch (layer) {
                case "back":
                    newLayer = UIManager.ElementLayer.BACK;
                    break;
                case "front":
                    newLayer = UIManager.ElementLayer.FRONT;
                    break;
            }

            var newElement = UIManager.Instance.AddUIElement(System.IO.Path.Combine("UI/Popup", path), newLayer) as TutorialPopup;
            // Moving the element last among its siblings makes it draw above them within its
            // parent.
            newElement.transform.SetAsLastSibling();
            TutorialManager.Instance.SetUIElement(newElement);
            return true;
        }
    }
}
