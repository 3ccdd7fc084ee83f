/*
 * Names four document kinds. Document has value zero, so it is what an unset field holds.
 */
namespace App.Packaging.Parts {

    public enum DocumentKind {
        Document,
        Template,
        Macro,
        Addin
    }
}
