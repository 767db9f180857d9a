#pragma warning disable 1591

namespace MineMex.SchemaInitialization {
    public partial class XtuProfile : global::System.Data.DataSet {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        public delegate void XtuVersionRowChangeEventHandler(object sender, XtuVersionRowChangeEvent e);

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        public delegate void XmpControlRowChangeEventHandler(object sender, XmpControlRowChangeEvent e);
    }
}

#pragma warning restore 1591
