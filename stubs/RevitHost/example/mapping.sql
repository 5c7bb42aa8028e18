-- The two section mapping rows the example model needs (RenleDor Section Mapping Database).
INSERT OR REPLACE INTO [I-Sections] ([PK], [Revit Framing/Column], [Revit Family Name], [RenleDor Section Type], [Path], [D], [B], [tw], [T], [r1])
VALUES (1, 'Framing', 'UB-Universal Beams', 'UB', '\Structural Framing\Steel', 'd', 'bf', 'tw', 'tf', 'r'),
       (2, 'Column', 'UC-Universal Columns', 'UC', '\Structural Columns\Steel', 'd', 'bf', 'tw', 'tf', 'r');
