/*
 * Six view directions numbered 0 to 5; every other member is an alias that shares one of those six
 * values.
 */
namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdDrawingSymbol
        {
        bmdRight = 5,
        bmdLeft = 4,
        bmdBack = 3,
        bmdFront = 2,
        bmdBottom = 1,
        bmdTop = 0,
        // names the callers in 014/015/023 use; a name that means an existing member has its value
        BMD_DRAWING_SYMBOL_BACK = bmdBack,
        BMD_DRAWING_SYMBOL_BOTTOM = bmdBottom,
        BMD_DRAWING_SYMBOL_FRONT = bmdFront,
        BMD_DRAWING_SYMBOL_LEFT = bmdLeft,
        BMD_DRAWING_SYMBOL_RIGHT = bmdRight,
        BMD_DRAWING_SYMBOL_TOP = bmdTop,
        BMdDrawingSymbolBack = bmdBack,
        BMdDrawingSymbolBottom = bmdBottom,
        BMdDrawingSymbolFront = bmdFront,
        BMdDrawingSymbolTop = bmdTop,
        Back = bmdBack,
        BackView = bmdBack,
        Bottom = bmdBottom,
        BottomEnd = bmdBottom,
        BottomView = bmdBottom,
        Front = bmdFront,
        FrontView = bmdFront,
        LeftEnd = bmdLeft,
        LeftView = bmdLeft,
        Rear = bmdBack,
        RightEnd = bmdRight,
        RightView = bmdRight,
        Top = bmdTop,
        TopEnd = bmdTop,
        TopView = bmdTop,
        }

    }
