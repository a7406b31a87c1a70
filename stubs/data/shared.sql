-- Stand-in data for the SQL Server stand-in: shared songs whose links stubs/Web answers, and
-- Wesing rows for works in catalog.json.
insert into Shared values (1, 'Moon Song', 'Lily Stone', 'Night Light', 'https://music-api.example/cover/1001.jpg', 'https://music-api.example/media/shared/1001.mp3', '[00:01.00]Moon Song
[00:05.50]The moon is up', 'night');
insert into Shared values (2, 'Blue Moon', 'Ada Reed', 'Colors', 'https://music-api.example/cover/1002.jpg', 'https://music-api.example/media/shared/1002.mp3', '[00:02.00]Blue Moon', 'night');
insert into Shared values (3, 'Moonlight Bay', 'Tom Hale', 'Weather', 'https://music-api.example/cover/1006.jpg', 'https://music-api.example/media/shared/1006.mp3', '[00:01.00]Moonlight Bay', 'sea');
insert into Shared values (4, 'Moon Tide', 'Tom Hale', 'Weather', 'https://music-api.example/cover/1004.jpg', 'https://music-api.example/media/shared/1004.mp3', '[00:01.00]Moon Tide', 'sea');
insert into Shared values (5, 'Sunny Road', 'Lily Stone', 'Night Light', 'https://music-api.example/cover/1003.jpg', 'https://music-api.example/media/shared/1003.mp3', '[00:01.00]Sunny Road', 'night');
insert into Wesing values ('kgA01xxxxxxxxxxx', 'Moon Song', 'Kara Lee');
insert into Wesing values ('kgA04xxxxxxxxxxx', 'Blue Moon', 'Kara Lee');
insert into Wesing values ('kgB01xxxxxxxxxxx', 'Rain Walk', 'Tom Hale');
