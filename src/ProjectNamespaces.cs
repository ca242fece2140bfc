// Namespaces of the project that some scripts import with a using directive although none of
// their types is used any more (DiceList.cs, CharaList.cs, ... import Data; CharacterStatusDisp.cs
// imports MainContent.Struct; DungeonMultiData.cs imports ConstantValueExtension). Declared here
// so those directives resolve.

namespace Data
{
}

namespace MainContent.Struct
{
}

namespace ConstantValueExtension
{
}
