/*
 * Base types of the script: every parsed element is a Token. A Command adds Run, whose default
 * returns true, meaning finished.
 */
namespace BNFScript {
    using UnityEngine;

    public abstract class Token {
        protected Token() {

        }
    }
    public abstract class Command : Token {
        protected Command() {

        }
        public virtual bool Run(float dt) {
            return true;
        }
    }
}
